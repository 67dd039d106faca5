// Stand-in for Unity: UIBehaviour, the base of the UI components, with Unity's lifecycle messages as protected virtual methods
// (the engine calls them by name). Nothing else.
namespace UnityEngine.EventSystems
{
    public abstract partial class UIBehaviour : MonoBehaviour
    {
        protected UIBehaviour() { }

        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }

        /// <summary>True when the component is enabled and its object active in the hierarchy.</summary>
        public virtual bool IsActive() { return isActiveAndEnabled; }

        protected virtual void OnRectTransformDimensionsChange() { }
        protected virtual void OnBeforeTransformParentChanged() { }
        protected virtual void OnTransformParentChanged() { }
        protected virtual void OnDidApplyAnimationProperties() { }
        protected virtual void OnCanvasGroupChanged() { }
        protected virtual void OnCanvasHierarchyChanged() { }

        public new bool IsDestroyed() { return this == null; }

        internal void RaiseCanvasGroupChanged() { OnCanvasGroupChanged(); }
    }
}
