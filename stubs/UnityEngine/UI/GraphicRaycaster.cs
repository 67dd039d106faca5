// Stand-in for Unity: GraphicRaycaster for real - the Graphics of its canvas (whose nearest canvas it is) that are active,
// raycast targets, contain the screen point (through the event camera; none in overlay mode), pass their CanvasGroups and
// face the camera, front (highest depth) first, with the distance along the ray to the graphic's plane.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(Canvas))]
    public partial class GraphicRaycaster : BaseRaycaster
    {
        [SerializeField] private bool m_IgnoreReversedGraphics = true;
        [SerializeField] protected LayerMask m_BlockingMask = -1;

        protected GraphicRaycaster() { }

        Canvas canvas => GetComponent<Canvas>();

        protected override void OnEnable()
        {
            base.OnEnable();
            UIHierarchy.DriveCanvasAbove(transform);
        }

        public override int sortOrderPriority
        {
            get
            {
                var c = canvas;
                return c != null && c.renderMode == RenderMode.ScreenSpaceOverlay ? c.sortingOrder : base.sortOrderPriority;
            }
        }

        public override int renderOrderPriority
        {
            get
            {
                var c = canvas;
                return c != null && c.renderMode == RenderMode.ScreenSpaceOverlay ? c.rootCanvas.renderOrder : base.renderOrderPriority;
            }
        }

        public override Camera eventCamera
        {
            get
            {
                var c = canvas;
                if (c == null || c.renderMode == RenderMode.ScreenSpaceOverlay || (c.renderMode == RenderMode.ScreenSpaceCamera && c.worldCamera == null))
                    return null;
                return c.worldCamera != null ? c.worldCamera : Camera.main;
            }
        }

        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            var c = canvas;
            if (c == null || !c.isActiveAndEnabled) return;
            Camera cam = eventCamera;
            Vector2 pos = eventData.position;
            // Unity first maps the point to the event camera's viewport, or to the screen in
            // overlay mode, and gives no hits when the point falls outside it. Unity can also drop
            // hits that lie behind 2D or 3D colliders on the blocking mask. This stub does
            // neither, so m_BlockingMask is never read.
            Ray ray = RectTransformUtility.ScreenPointToRay(cam, pos);

            var hits = new List<Graphic>();
            foreach (var g in Graphic.Enabled)
            {
                if (g == null || !g.raycastTarget || g.canvas != c || g.depth < 0 || g.canvasRenderer.cull) continue;
                if (!RectTransformUtility.RectangleContainsScreenPoint(g.rectTransform, pos, cam)) continue;
                if (!g.Raycast(pos, cam)) continue;
                hits.Add(g);
            }
            hits.Sort((a, b) => b.depth.CompareTo(a.depth));

            Vector3 viewForward = cam != null ? cam.transform.rotation * Vector3.forward : Vector3.forward;
            foreach (var g in hits)
            {
                Transform t = g.transform;
                Vector3 normal = t.rotation * Vector3.forward;
                if (m_IgnoreReversedGraphics && Vector3.Dot(viewForward, normal) <= 0f) continue;
                float denom = Vector3.Dot(normal, ray.direction);
                if (Mathf.Abs(denom) < 1e-6f) continue;
                float along = Vector3.Dot(normal, t.position - ray.origin) / denom;
                if (along < 0f) continue;
                // Overlay hits are all at distance 0, as in Unity.
                float distance = cam != null ? along : 0f;
                resultAppendList.Add(new RaycastResult
                {
                    gameObject = g.gameObject,
                    module = this,
                    distance = distance,
                    screenPosition = pos,
                    index = resultAppendList.Count,
                    depth = g.depth,
                    sortingLayer = c.sortingLayerID,
                    sortingOrder = c.sortingOrder,
                    worldPosition = ray.origin + ray.direction * along,
                    worldNormal = -normal
                });
            }
        }
    }
}
