// Stand-in for Unity: BaseInputModule, the base an EventSystem runs each frame (Process). No module that reads the real
// mouse or keyboard is provided: the host's pointer API (EngineHostPointer.cs) sends the pointer events.
namespace UnityEngine.EventSystems
{
    [RequireComponent(typeof(EventSystem))]
    public abstract partial class BaseInputModule : UIBehaviour
    {
        public abstract void Process();

        protected EventSystem eventSystem => GetComponent<EventSystem>();

        public virtual bool IsPointerOverGameObject(int pointerId) { return EngineHost.IsPointerOver(pointerId); }
    }
}
