// Stand-in for Unity: the auto-layout interfaces, LayoutUtility and LayoutRebuilder for real. A rebuild takes a layout root
// (the highest of a chain of layout groups), computes the layout inputs children first (horizontal, then vertical) and has
// the controllers (self-fitters first, then groups) set the rects from the root down, as Unity's auto layout does.
// Layouts are marked dirty by the UI components and, once per frame, when a controller's rect or active children changed.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public interface ILayoutElement
    {
        void CalculateLayoutInputHorizontal();
        void CalculateLayoutInputVertical();
        float minWidth { get; }
        float preferredWidth { get; }
        float flexibleWidth { get; }
        float minHeight { get; }
        float preferredHeight { get; }
        float flexibleHeight { get; }
        int layoutPriority { get; }
    }

    public interface ILayoutController
    {
        void SetLayoutHorizontal();
        void SetLayoutVertical();
    }

    public interface ILayoutGroup : ILayoutController { }
    public interface ILayoutSelfController : ILayoutController { }

    public interface ILayoutIgnorer
    {
        bool ignoreLayout { get; }
    }

    public static partial class LayoutUtility
    {
        public static float GetMinSize(RectTransform rect, int axis) => axis == 0 ? GetMinWidth(rect) : GetMinHeight(rect);
        public static float GetPreferredSize(RectTransform rect, int axis) => axis == 0 ? GetPreferredWidth(rect) : GetPreferredHeight(rect);
        public static float GetFlexibleSize(RectTransform rect, int axis) => axis == 0 ? GetFlexibleWidth(rect) : GetFlexibleHeight(rect);

        public static float GetMinWidth(RectTransform rect) => GetLayoutProperty(rect, e => e.minWidth, 0);
        public static float GetPreferredWidth(RectTransform rect) => Mathf.Max(GetLayoutProperty(rect, e => e.minWidth, 0), GetLayoutProperty(rect, e => e.preferredWidth, 0));
        public static float GetFlexibleWidth(RectTransform rect) => GetLayoutProperty(rect, e => e.flexibleWidth, 0);
        public static float GetMinHeight(RectTransform rect) => GetLayoutProperty(rect, e => e.minHeight, 0);
        public static float GetPreferredHeight(RectTransform rect) => Mathf.Max(GetLayoutProperty(rect, e => e.minHeight, 0), GetLayoutProperty(rect, e => e.preferredHeight, 0));
        public static float GetFlexibleHeight(RectTransform rect) => GetLayoutProperty(rect, e => e.flexibleHeight, 0);

        public static float GetLayoutProperty(RectTransform rect, Func<ILayoutElement, float> property, float defaultValue)
        {
            return GetLayoutProperty(rect, property, defaultValue, out _);
        }

        /// <summary>The value from the enabled layout elements on rect: the highest priority wins, negative values are ignored,
        /// and between equal priorities the largest value wins.</summary>
        public static float GetLayoutProperty(RectTransform rect, Func<ILayoutElement, float> property, float defaultValue, out ILayoutElement source)
        {
            source = null;
            if (rect == null) return 0;
            float value = defaultValue;
            int bestPriority = int.MinValue;
            foreach (var e in LayoutRebuilder.Elements(rect))
            {
                int priority = e.layoutPriority;
                if (priority < bestPriority) continue;
                float v = property(e);
                if (v < 0) continue;
                if (priority > bestPriority || v > value)
                {
                    value = v;
                    bestPriority = priority;
                    source = e;
                }
            }
            return value;
        }
    }

    public partial class LayoutRebuilder : ICanvasElement
    {
        static readonly List<LayoutRebuilder> s_Queued = new List<LayoutRebuilder>();
        static readonly Dictionary<Component, Snapshot> s_Controllers = new Dictionary<Component, Snapshot>();

        static LayoutRebuilder() { EngineHost.ResetHooks += () => { s_Queued.Clear(); s_Controllers.Clear(); }; }

        RectTransform m_Root;

        class Snapshot
        {
            public Vector2 size;
            public Vector2 parentSize;
            public List<Transform> children = new List<Transform>();
        }

        public Transform transform => m_Root;
        public bool IsDestroyed() => m_Root == null;
        public void LayoutComplete() { s_Queued.Remove(this); }
        public void GraphicUpdateComplete() { }

        public void Rebuild(CanvasUpdate executing)
        {
            if (executing == CanvasUpdate.Layout && m_Root != null) RebuildNow(m_Root);
        }

        /// <summary>Queues the layout root above rect for the next rebuild pass.</summary>
        public static void MarkLayoutForRebuild(RectTransform rect)
        {
            if (rect == null || CanvasUpdateRegistry.IsRebuildingLayout()) return;
            RectTransform root = rect;
            while (root.parent is RectTransform parent && HasEnabled<ILayoutGroup>(parent)) root = parent;
            if (root == rect && !HasEnabled<ILayoutController>(root)) return;
            foreach (var q in s_Queued) if (q.m_Root == root) return;
            var rebuilder = new LayoutRebuilder { m_Root = root };
            s_Queued.Add(rebuilder);
            CanvasUpdateRegistry.RegisterCanvasElementForLayoutRebuild(rebuilder);
        }

        static void RebuildNow(RectTransform root)
        {
            Calculate(root, e => e.CalculateLayoutInputHorizontal());
            Control(root, c => c.SetLayoutHorizontal());
            Calculate(root, e => e.CalculateLayoutInputVertical());
            Control(root, c => c.SetLayoutVertical());
            Remember(root);
        }

        // Children before parents: a group's input comes from its children's.
        static void Calculate(RectTransform rect, Action<ILayoutElement> action)
        {
            if (rect == null || !rect.gameObject.activeInHierarchy) return;
            var elements = Elements(rect);
            if (elements.Count == 0 && !HasEnabled<ILayoutGroup>(rect)) return;
            for (int i = 0; i < rect.childCount; i++) Calculate(rect.GetChild(i) as RectTransform, action);
            foreach (var e in elements) action(e);
        }

        // Parents before children: a group sets its children's rects, then their own controllers run.
        static void Control(RectTransform rect, Action<ILayoutController> action)
        {
            if (rect == null || !rect.gameObject.activeInHierarchy) return;
            var controllers = Enabled<ILayoutController>(rect);
            if (controllers.Count == 0) return;
            foreach (var c in controllers) if (c is ILayoutSelfController) action(c);
            foreach (var c in controllers) if (!(c is ILayoutSelfController)) action(c);
            for (int i = 0; i < rect.childCount; i++) Control(rect.GetChild(i) as RectTransform, action);
        }

        internal static List<ILayoutElement> Elements(RectTransform rect) => Enabled<ILayoutElement>(rect);

        static List<T> Enabled<T>(Component on) where T : class
        {
            var list = new List<T>();
            foreach (var c in on.GetComponents<Component>())
            {
                if (c == null || !(c is T t)) continue;
                if (c is Behaviour b && !b.isActiveAndEnabled) continue;
                list.Add(t);
            }
            return list;
        }

        static bool HasEnabled<T>(Component on) where T : class => Enabled<T>(on).Count > 0;

        internal static bool IsIgnoringLayout(RectTransform rect)
        {
            // One enabled ignorer that reports ignoreLayout is enough to take the object out here.
            // Unity's LayoutGroup keeps a child when any ignorer found on it reports false, and
            // leaves it out only when every one reports true.
            foreach (var ig in Enabled<ILayoutIgnorer>(rect)) if (ig.ignoreLayout) return true;
            return false;
        }

        // ---- per-frame watch of the controllers (rect size, parent size, active children) ----

        internal static void Watch(UIBehaviour controller)
        {
            if (controller != null && !s_Controllers.ContainsKey(controller)) s_Controllers[controller] = null;
        }

        internal static void Unwatch(UIBehaviour controller) { s_Controllers.Remove(controller); }

        static Snapshot Take(RectTransform rt)
        {
            var s = new Snapshot { size = rt.rect.size, parentSize = RectUtil.ParentSize(rt) };
            for (int i = 0; i < rt.childCount; i++)
            {
                var c = rt.GetChild(i);
                if (c.gameObject.activeSelf) s.children.Add(c);
            }
            return s;
        }

        static bool Same(Snapshot a, Snapshot b)
        {
            if (a == null || b == null || a.size != b.size || a.parentSize != b.parentSize || a.children.Count != b.children.Count) return false;
            for (int i = 0; i < a.children.Count; i++) if (a.children[i] != b.children[i]) return false;
            return true;
        }

        static void Remember(RectTransform root)
        {
            foreach (var key in new List<Component>(s_Controllers.Keys))
                if (key != null && key.transform is RectTransform rt && (rt == root || rt.IsChildOf(root))) s_Controllers[key] = Take(rt);
        }

        internal static void MarkChangedLayouts()
        {
            foreach (var key in new List<Component>(s_Controllers.Keys))
            {
                if (key == null) { s_Controllers.Remove(key); continue; }
                if (!(key.transform is RectTransform rt) || !(key is Behaviour b) || !b.isActiveAndEnabled) continue;
                var now = Take(rt);
                if (!Same(now, s_Controllers[key])) { s_Controllers[key] = now; MarkLayoutForRebuild(rt); }
            }
        }
    }
}
