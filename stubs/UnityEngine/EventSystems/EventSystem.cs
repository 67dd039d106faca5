// Stand-in for Unity: EventSystem for real - the current system (set in OnEnable), the selected object with select/deselect
// events, RaycastAll over the enabled raycasters sorted as Unity does, and IsPointerOverGameObject, which tells whether the
// host's last pointer event (EngineHost.PointerDown/Tap/...) is over an object. It reads no real mouse: the host's pointer
// API plays the input module's part. Each frame it sends OnUpdateSelected to the selected object and runs the enabled input
// module's Process().
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public partial class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> s_Systems = new List<EventSystem>();

        [SerializeField] private GameObject m_FirstSelected;
        [SerializeField] private int m_DragThreshold = 10;

        private GameObject m_CurrentSelected;
        private bool m_SelectionGuard;

        static EventSystem()
        {
            EngineHost.ResetHooks += () => { s_Systems.Clear(); EngineHost.ResetPointers(); };
        }

        protected EventSystem() { }

        public static EventSystem current
        {
            get => s_Systems.Count > 0 ? s_Systems[0] : null;
            set
            {
                int i = s_Systems.IndexOf(value);
                if (i >= 0) { s_Systems.RemoveAt(i); s_Systems.Insert(0, value); }
            }
        }

        public int pixelDragThreshold { get => m_DragThreshold; set => m_DragThreshold = value; }
        public GameObject currentSelectedGameObject => m_CurrentSelected;
        public bool alreadySelecting => m_SelectionGuard;
        public bool isFocused => true;

        public BaseInputModule currentInputModule
        {
            get
            {
                foreach (var m in GetComponents<BaseInputModule>())
                    if (m != null && m.IsActive()) return m;
                return null;
            }
        }

        /// <summary>Deselects the old object and selects the new one, sending OnDeselect/OnSelect.</summary>
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (m_SelectionGuard)
            {
                Debug.LogError("Attempting to select " + selected + "while already selecting an object.");
                return;
            }
            m_SelectionGuard = true;
            try
            {
                if (selected == m_CurrentSelected) return;
                ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.deselectHandler);
                m_CurrentSelected = selected;
                ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.selectHandler);
            }
            finally
            {
                m_SelectionGuard = false;
            }
        }

        public void SetSelectedGameObject(GameObject selected)
        {
            SetSelectedGameObject(selected, new BaseEventData(this));
        }

        /// <summary>Raycasts through every enabled raycaster and sorts the hits front to back.</summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            foreach (var raycaster in BaseRaycaster.All)
            {
                if (raycaster == null || !raycaster.IsActive()) continue;
                raycaster.Raycast(eventData, raycastResults);
            }
            Sort(raycastResults);
        }

        internal static void Sort(List<RaycastResult> results)
        {
            // A stable sort, so equal hits keep the order in which the raycasters reported them.
            var indexed = new List<KeyValuePair<int, RaycastResult>>();
            for (int i = 0; i < results.Count; i++) indexed.Add(new KeyValuePair<int, RaycastResult>(i, results[i]));
            indexed.Sort((a, b) =>
            {
                int c = Compare(a.Value, b.Value);
                return c != 0 ? c : a.Key.CompareTo(b.Key);
            });
            results.Clear();
            foreach (var p in indexed) results.Add(p.Value);
        }

        // Front first: higher raycaster priorities, then higher sorting order, higher depth, nearer distance, lower index.
        static int Compare(RaycastResult a, RaycastResult b)
        {
            if (a.module != b.module && a.module != null && b.module != null)
            {
                if (a.module.sortOrderPriority != b.module.sortOrderPriority) return b.module.sortOrderPriority.CompareTo(a.module.sortOrderPriority);
                if (a.module.renderOrderPriority != b.module.renderOrderPriority) return b.module.renderOrderPriority.CompareTo(a.module.renderOrderPriority);
            }
            if (a.sortingLayer != b.sortingLayer) return b.sortingLayer.CompareTo(a.sortingLayer);
            if (a.sortingOrder != b.sortingOrder) return b.sortingOrder.CompareTo(a.sortingOrder);
            if (a.depth != b.depth && a.module != null && b.module != null && a.module.eventCamera == b.module.eventCamera)
                return b.depth.CompareTo(a.depth);
            if (a.distance != b.distance) return a.distance.CompareTo(b.distance);
            return a.index.CompareTo(b.index);
        }

        public bool IsPointerOverGameObject() { return IsPointerOverGameObject(-1); }

        /// <summary>True while the host's last pointer event for that pointer (-1: the left mouse button) is over an object.</summary>
        public bool IsPointerOverGameObject(int pointerId)
        {
            return EngineHost.IsPointerOver(pointerId);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (!s_Systems.Contains(this)) s_Systems.Add(this);
        }

        protected override void OnDisable()
        {
            s_Systems.Remove(this);
            base.OnDisable();
        }

        protected override void Start()
        {
            base.Start();
            if (m_FirstSelected != null && m_CurrentSelected == null) SetSelectedGameObject(m_FirstSelected);
        }

        protected virtual void Update()
        {
            if (current != this) return;
            if (m_CurrentSelected != null)
                ExecuteEvents.Execute(m_CurrentSelected, new BaseEventData(this), ExecuteEvents.updateSelectedHandler);
            var module = currentInputModule;
            if (module != null) module.Process();
        }

        public override string ToString()
        {
            return "<b>Selected:</b>" + currentSelectedGameObject;
        }
    }
}
