// Stand-in for Unity: internal helpers of the UI stand-in - telling UI components under an object that a CanvasGroup
// changed (Unity's OnCanvasGroupChanged message) and setting RectTransform values only when they change (so no spurious
// dimension-change messages).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    internal static class UIHierarchy
    {
        internal static void CanvasGroupChanged(Transform root)
        {
            if (root == null) return;
            foreach (var b in root.GetComponentsInChildren<UIBehaviour>(true))
                if (b != null) b.RaiseCanvasGroupChanged();
        }

        /// <summary>A Canvas gets no OnEnable message: UI components that start under one have its root rect set then.</summary>
        internal static void DriveCanvasAbove(Transform t)
        {
            for (; t != null; t = t.parent)
            {
                var c = t.GetComponent<Canvas>();
                if (c != null && c.isActiveAndEnabled) { c.rootCanvas.DriveRootRect(); return; }
            }
        }
    }

    internal static class RectUtil
    {
        internal static float Get(Vector2 v, int axis) => axis == 0 ? v.x : v.y;

        internal static Vector2 With(Vector2 v, int axis, float value)
        {
            if (axis == 0) v.x = value; else v.y = value;
            return v;
        }

        internal static void Set(RectTransform rt, Vector2 anchorMin, Vector2 anchorMax, Vector2 pivot, Vector2 sizeDelta)
        {
            if (rt.anchorMin != anchorMin) rt.anchorMin = anchorMin;
            if (rt.anchorMax != anchorMax) rt.anchorMax = anchorMax;
            if (rt.pivot != pivot) rt.pivot = pivot;
            if (rt.sizeDelta != sizeDelta) rt.sizeDelta = sizeDelta;
        }

        internal static void SetAnchors(RectTransform rt, Vector2 anchorMin, Vector2 anchorMax)
        {
            if (rt.anchorMin != anchorMin) rt.anchorMin = anchorMin;
            if (rt.anchorMax != anchorMax) rt.anchorMax = anchorMax;
        }

        internal static void SetSizeDelta(RectTransform rt, Vector2 sizeDelta)
        {
            if (rt.sizeDelta != sizeDelta) rt.sizeDelta = sizeDelta;
        }

        internal static void SetAnchoredPosition(RectTransform rt, Vector2 position)
        {
            if (rt.anchoredPosition != position) rt.anchoredPosition = position;
        }

        internal static Vector2 ParentSize(RectTransform rt)
        {
            return rt.parent is RectTransform p ? p.rect.size : Vector2.zero;
        }

        /// <summary>Sets the size along one axis keeping the anchors (and the pivot's place).</summary>
        internal static void SetSize(RectTransform rt, int axis, float size)
        {
            Vector2 parent = ParentSize(rt);
            float stretch = Get(parent, axis) * (Get(rt.anchorMax, axis) - Get(rt.anchorMin, axis));
            SetSizeDelta(rt, With(rt.sizeDelta, axis, size - stretch));
        }
    }
}
