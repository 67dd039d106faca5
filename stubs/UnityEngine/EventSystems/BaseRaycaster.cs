// Stand-in for Unity: BaseRaycaster (enabled raycasters are listed for EventSystem.RaycastAll) and PhysicsRaycaster for real:
// a ray from the camera through the screen point against the colliders (Physics.RaycastAll), nearest first.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract partial class BaseRaycaster : UIBehaviour
    {
        static readonly List<BaseRaycaster> s_Raycasters = new List<BaseRaycaster>();

        internal static List<BaseRaycaster> All => new List<BaseRaycaster>(s_Raycasters);
        static BaseRaycaster() { EngineHost.ResetHooks += () => s_Raycasters.Clear(); }

        public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);
        public abstract Camera eventCamera { get; }

        public virtual int sortOrderPriority => int.MinValue;
        public virtual int renderOrderPriority => int.MinValue;

        protected override void OnEnable()
        {
            base.OnEnable();
            if (!s_Raycasters.Contains(this)) s_Raycasters.Add(this);
        }

        protected override void OnDisable()
        {
            s_Raycasters.Remove(this);
            base.OnDisable();
        }

        public override string ToString()
        {
            return "Name: " + gameObject + "\n" + "eventCamera: " + eventCamera + "\n" + "sortOrderPriority: " + sortOrderPriority + "\n" + "renderOrderPriority: " + renderOrderPriority;
        }
    }

    [RequireComponent(typeof(Camera))]
    public partial class PhysicsRaycaster : BaseRaycaster
    {
        protected const int kNoEventMaskSet = -1;
        private Camera m_EventCamera;
        [SerializeField] protected LayerMask m_EventMask = kNoEventMaskSet;

        protected PhysicsRaycaster() { }

        public override Camera eventCamera
        {
            get
            {
                if (m_EventCamera == null) m_EventCamera = GetComponent<Camera>();
                return m_EventCamera != null ? m_EventCamera : Camera.main;
            }
        }

        public int finalEventMask => eventCamera != null ? eventCamera.cullingMask & m_EventMask : kNoEventMaskSet;
        public LayerMask eventMask { get => m_EventMask; set => m_EventMask = value; }

        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            Camera cam = eventCamera;
            // Every screen point is cast here. Unity's PhysicsRaycaster first drops points outside
            // the event camera's pixel rect and returns no hits for them.
            if (cam == null) return;
            Ray ray = cam.ScreenPointToRay(eventData.position);
            // The range is a flat far-minus-near clip span. Unity divides that span by the z of
            // the ray's direction, so a slanted ray reaches further there than it does in this
            // stub.
            float distance = cam.farClipPlane - cam.nearClipPlane;
            RaycastHit[] hits = Physics.RaycastAll(ray, distance, finalEventMask);
            System.Array.Sort(hits, (a, b) => a.distance.CompareTo(b.distance));
            for (int i = 0; i < hits.Length; i++)
            {
                resultAppendList.Add(new RaycastResult
                {
                    gameObject = hits[i].collider.gameObject,
                    module = this,
                    distance = hits[i].distance,
                    worldPosition = hits[i].point,
                    worldNormal = hits[i].normal,
                    screenPosition = eventData.position,
                    index = resultAppendList.Count,
                    sortingLayer = 0,
                    sortingOrder = 0
                });
            }
        }
    }
}
