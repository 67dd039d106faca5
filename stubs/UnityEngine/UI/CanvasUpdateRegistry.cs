// Stand-in for Unity: ICanvasElement and CanvasUpdateRegistry for real. Once per frame, before Update (the engine's
// BeforeUpdate hook), and on Canvas.ForceUpdateCanvases, it drives the root canvases' rects, marks layouts whose rect or
// children changed, rebuilds the queued layouts (Prelayout, Layout, PostLayout; parents first) and then the queued graphics
// (PreRender, LatePreRender), as Unity does before rendering a frame.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public enum CanvasUpdate { Prelayout = 0, Layout = 1, PostLayout = 2, PreRender = 3, LatePreRender = 4, MaxUpdateValue = 5 }

    public interface ICanvasElement
    {
        void Rebuild(CanvasUpdate executing);
        Transform transform { get; }
        void LayoutComplete();
        void GraphicUpdateComplete();
        bool IsDestroyed();
    }

    public partial class CanvasUpdateRegistry
    {
        static CanvasUpdateRegistry s_Instance;

        readonly List<ICanvasElement> m_LayoutQueue = new List<ICanvasElement>();
        readonly List<ICanvasElement> m_GraphicQueue = new List<ICanvasElement>();
        bool m_PerformingLayout;
        bool m_InUpdate;

        static CanvasUpdateRegistry()
        {
            EngineHost.ResetHooks += () => s_Instance = new CanvasUpdateRegistry();
            EngineHost.BeforeUpdate += PerformUpdate;
        }

        protected CanvasUpdateRegistry() { }

        public static CanvasUpdateRegistry instance => s_Instance ?? (s_Instance = new CanvasUpdateRegistry());

        /// <summary>Hooks the per-frame pass (the static constructor does it) as soon as the engine is loaded.</summary>
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void HookFramePass() { _ = instance; }

        public static void RegisterCanvasElementForLayoutRebuild(ICanvasElement element) { TryRegisterCanvasElementForLayoutRebuild(element); }

        public static bool TryRegisterCanvasElementForLayoutRebuild(ICanvasElement element)
        {
            if (element == null || instance.m_LayoutQueue.Contains(element)) return false;
            instance.m_LayoutQueue.Add(element);
            return true;
        }

        public static void RegisterCanvasElementForGraphicRebuild(ICanvasElement element) { TryRegisterCanvasElementForGraphicRebuild(element); }

        public static bool TryRegisterCanvasElementForGraphicRebuild(ICanvasElement element)
        {
            if (element == null || instance.m_GraphicQueue.Contains(element)) return false;
            instance.m_GraphicQueue.Add(element);
            return true;
        }

        public static void UnRegisterCanvasElementForRebuild(ICanvasElement element)
        {
            if (s_Instance == null) return;
            s_Instance.m_LayoutQueue.Remove(element);
            s_Instance.m_GraphicQueue.Remove(element);
        }

        public static bool IsRebuildingLayout() => s_Instance != null && s_Instance.m_PerformingLayout;

        internal static bool HasPendingLayout => s_Instance != null && s_Instance.m_LayoutQueue.Count > 0;

        /// <summary>The whole pass: root canvas rects, changed layouts, layout rebuild, graphic rebuild.</summary>
        internal static void PerformUpdate()
        {
            var r = instance;
            if (r.m_InUpdate) return;
            r.m_InUpdate = true;
            try
            {
                Canvas.RaiseWillRenderCanvases();
                Canvas.DriveAllRootRects();
                LayoutRebuilder.MarkChangedLayouts();
                r.RunLayout();
                r.RunGraphics();
            }
            finally
            {
                r.m_InUpdate = false;
            }
        }

        /// <summary>Only the queued layouts (used by ScrollRect before it measures).</summary>
        internal static void PerformLayoutOnly()
        {
            var r = instance;
            if (r.m_InUpdate || r.m_PerformingLayout) return;
            r.RunLayout();
        }

        void RunLayout()
        {
            // Elements queued while a rebuild runs are taken in a later round (at most a few, so a layout that keeps
            // dirtying itself cannot hang the frame).
            for (int round = 0; round < 4 && m_LayoutQueue.Count > 0; round++)
            {
                var queue = Take(m_LayoutQueue);
                queue.Sort((a, b) => Depth(a).CompareTo(Depth(b)));
                m_PerformingLayout = true;
                try
                {
                    for (var step = CanvasUpdate.Prelayout; step <= CanvasUpdate.PostLayout; step++)
                        foreach (var e in queue) Run(e, step);
                    foreach (var e in queue) if (!Dead(e)) e.LayoutComplete();
                }
                finally
                {
                    m_PerformingLayout = false;
                }
            }
        }

        void RunGraphics()
        {
            var queue = Take(m_GraphicQueue);
            for (var step = CanvasUpdate.PreRender; step < CanvasUpdate.MaxUpdateValue; step++)
                foreach (var e in queue) Run(e, step);
            foreach (var e in queue) if (!Dead(e)) e.GraphicUpdateComplete();
        }

        static List<ICanvasElement> Take(List<ICanvasElement> list)
        {
            var copy = new List<ICanvasElement>();
            foreach (var e in list) if (!Dead(e)) copy.Add(e);
            list.Clear();
            return copy;
        }

        static void Run(ICanvasElement e, CanvasUpdate step)
        {
            if (Dead(e)) return;
            try { e.Rebuild(step); }
            catch (Exception ex) { Debug.LogException(ex); }
        }

        static bool Dead(ICanvasElement e)
        {
            if (e == null) return true;
            if (e is Object o) return o == null;
            return e.IsDestroyed();
        }

        static int Depth(ICanvasElement e)
        {
            int d = 0;
            Transform t = Dead(e) ? null : e.transform;
            for (; t != null; t = t.parent) d++;
            return d;
        }
    }
}
