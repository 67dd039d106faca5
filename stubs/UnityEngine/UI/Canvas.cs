// Stand-in for Unity: Canvas, CanvasGroup and CanvasRenderer. A root Canvas in screen space drives its RectTransform for
// real, as Unity does: overlay = the screen in pixels (world == screen, size = screen / scaleFactor, scaled by scaleFactor),
// camera mode = that size placed planeDistance in front of worldCamera and scaled to fill its view. Sorting values, root/
// nesting, pixelRect and ForceUpdateCanvases (which runs the layout and graphic rebuild pass) are real. Nothing is drawn:
// CanvasRenderer only keeps its colour/alpha, mesh, materials and texture.
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    public interface ICanvasRaycastFilter
    {
        bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
    }

    [RequireComponent(typeof(RectTransform))]
    [DisallowMultipleComponent]
    public sealed partial class Canvas : Behaviour
    {
        static Material s_DefaultMaterial;

        static Canvas() { EngineHost.ResetHooks += () => s_DefaultMaterial = null; }

        [SerializeField] RenderMode m_RenderMode = RenderMode.ScreenSpaceOverlay;
        [SerializeField] Camera m_Camera;
        [SerializeField] float m_ScaleFactor = 1f;
        [SerializeField] float m_PlaneDistance = 100f;
        [SerializeField] float m_ReferencePixelsPerUnit = 100f;
        [SerializeField] bool m_OverrideSorting;
        [SerializeField] int m_SortingOrder;
        [SerializeField] int m_SortingLayerID;

        public delegate void WillRenderCanvases();
        public static event WillRenderCanvases willRenderCanvases;

        public RenderMode renderMode { get => m_RenderMode; set { m_RenderMode = value; DriveRootRect(); } }
        public Camera worldCamera { get => m_Camera; set { m_Camera = value; DriveRootRect(); } }
        public float scaleFactor { get => m_ScaleFactor; set { if (value > 0f) { m_ScaleFactor = value; DriveRootRect(); } } }
        public float planeDistance { get => m_PlaneDistance; set { m_PlaneDistance = value; DriveRootRect(); } }
        public float referencePixelsPerUnit { get => m_ReferencePixelsPerUnit; set => m_ReferencePixelsPerUnit = value; }
        public bool overrideSorting { get => m_OverrideSorting; set => m_OverrideSorting = value; }
        public int sortingOrder { get => m_SortingOrder; set => m_SortingOrder = value; }
        public int sortingLayerID { get => m_SortingLayerID; set => m_SortingLayerID = value; }

        /// <summary>True when no enabled Canvas sits above this one.</summary>
        public bool isRootCanvas => ParentCanvas() == null;

        public Canvas rootCanvas
        {
            get
            {
                Canvas c = this;
                for (Canvas p = ParentCanvas(); p != null; p = p.ParentCanvas()) c = p;
                return c;
            }
        }

        /// <summary>Index of this root canvas among the enabled root canvases (0 for a nested one).</summary>
        public int renderOrder
        {
            get
            {
                if (!isRootCanvas) return 0;
                int i = 0;
                foreach (var c in Enabled)
                {
                    if (c == this) return i;
                    if (c != null && c.isRootCanvas) i++;
                }
                return i;
            }
        }

        public Rect pixelRect
        {
            get
            {
                var root = rootCanvas;
                if (root.m_RenderMode == RenderMode.ScreenSpaceCamera && root.m_Camera != null)
                    return new Rect(0, 0, root.m_Camera.pixelWidth, root.m_Camera.pixelHeight);
                if (root.m_RenderMode == RenderMode.WorldSpace && root.transform is RectTransform rt)
                    return new Rect(0, 0, rt.rect.width, rt.rect.height);
                return new Rect(0, 0, Screen.width, Screen.height);
            }
        }

        public static void ForceUpdateCanvases()
        {
            CanvasUpdateRegistry.PerformUpdate();
        }

        internal static void RaiseWillRenderCanvases()
        {
            willRenderCanvases?.Invoke();
        }

        public static Material GetDefaultCanvasMaterial()
        {
            if (s_DefaultMaterial == null) s_DefaultMaterial = new Material(Shader.Find("UI/Default")) { name = "Default UI Material" };
            return s_DefaultMaterial;
        }

        Canvas ParentCanvas()
        {
            for (Transform t = transform.parent; t != null; t = t.parent)
            {
                var c = t.GetComponent<Canvas>();
                if (c != null && c.isActiveAndEnabled) return c;
            }
            return null;
        }

        /// <summary>The canvases on active objects that are enabled (a Canvas gets no OnEnable message, so they are looked up).</summary>
        internal static List<Canvas> Enabled
        {
            get
            {
                var list = new List<Canvas>();
                foreach (var c in Object.FindObjectsOfType<Canvas>())
                    if (c != null && c.isActiveAndEnabled) list.Add(c);
                return list;
            }
        }

        internal static void DriveAllRootRects()
        {
            foreach (var c in Enabled)
                if (c != null && c.isActiveAndEnabled) c.DriveRootRect();
        }

        /// <summary>Sets the RectTransform of a root screen-space canvas from the screen (overlay) or the camera (camera mode).</summary>
        internal void DriveRootRect()
        {
            if (this == null || !isActiveAndEnabled || m_RenderMode == RenderMode.WorldSpace || !isRootCanvas) return;
            if (!(transform is RectTransform rt)) return;
            Camera cam = m_RenderMode == RenderMode.ScreenSpaceCamera ? m_Camera : null;
            float w = cam != null ? cam.pixelWidth : Screen.width;
            float h = cam != null ? cam.pixelHeight : Screen.height;
            Vector2 size = new Vector2(w / m_ScaleFactor, h / m_ScaleFactor);

            RectUtil.Set(rt, Vector2.zero, Vector2.zero, new Vector2(0.5f, 0.5f), size);
            if (cam == null)
            {
                SetIfChanged(rt, new Vector3(w * 0.5f, h * 0.5f, 0f), Quaternion.identity, new Vector3(m_ScaleFactor, m_ScaleFactor, m_ScaleFactor));
            }
            else
            {
                Transform ct = cam.transform;
                float worldHeight = cam.orthographic ? 2f * cam.orthographicSize
                    : 2f * m_PlaneDistance * Mathf.Tan(cam.fieldOfView * 0.5f * Mathf.Deg2Rad);
                float scale = size.y > 0f ? worldHeight / size.y : 1f;
                SetIfChanged(rt, ct.position + ct.rotation * Vector3.forward * m_PlaneDistance, ct.rotation, new Vector3(scale, scale, scale));
            }
        }

        static void SetIfChanged(Transform t, Vector3 position, Quaternion rotation, Vector3 scale)
        {
            if (t.localScale != scale) t.localScale = scale;
            if (t.rotation != rotation) t.rotation = rotation;
            if (t.position != position) t.position = position;
        }
    }

    /// <summary>Changing interactable or ignoreParentGroups tells the UI components below (OnCanvasGroupChanged).</summary>
    [DisallowMultipleComponent]
    public sealed partial class CanvasGroup : Behaviour, ICanvasRaycastFilter
    {
        [SerializeField] float m_Alpha = 1f;
        [SerializeField] bool m_Interactable = true;
        [SerializeField] bool m_BlocksRaycasts = true;
        [SerializeField] bool m_IgnoreParentGroups;

        /// <summary>
        /// The alpha is only stored here, clamped to 0..1. In Unity, a group's alpha multiplies the
        /// alpha that every UI element below it is drawn with; in this stub no CanvasRenderer reads
        /// it.
        /// </summary>
        public float alpha { get => m_Alpha; set { m_Alpha = Mathf.Clamp01(value); } }
        public bool interactable { get => m_Interactable; set { if (m_Interactable != value) { m_Interactable = value; Changed(); } } }
        public bool blocksRaycasts { get => m_BlocksRaycasts; set { m_BlocksRaycasts = value; } }
        public bool ignoreParentGroups { get => m_IgnoreParentGroups; set { if (m_IgnoreParentGroups != value) { m_IgnoreParentGroups = value; Changed(); } } }

        public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera) => blocksRaycasts;

        void Changed() { UIHierarchy.CanvasGroupChanged(transform); }
    }

    /// <summary>Keeps what a Graphic hands to the renderer; nothing is drawn.</summary>
    public sealed partial class CanvasRenderer : Component
    {
        Color m_Color = Color.white;
        readonly List<Material> m_Materials = new List<Material>();
        Texture m_Texture;
        Mesh m_Mesh;

        public bool cull { get; set; }

        public void SetColor(Color color) { m_Color = color; }
        public Color GetColor() => m_Color;
        public void SetAlpha(float alpha) { m_Color.a = alpha; }

        public int materialCount
        {
            get => m_Materials.Count;
            set { while (m_Materials.Count < value) m_Materials.Add(null); while (m_Materials.Count > value) m_Materials.RemoveAt(m_Materials.Count - 1); }
        }

        public void SetMaterial(Material material, int index)
        {
            if (index >= m_Materials.Count) materialCount = index + 1;
            m_Materials[index] = material;
        }

        public void SetMaterial(Material material, Texture texture) { SetMaterial(material, 0); SetTexture(texture); }
        public Material GetMaterial() => GetMaterial(0);
        public Material GetMaterial(int index) => index < m_Materials.Count ? m_Materials[index] : null;
        public void SetTexture(Texture texture) { m_Texture = texture; }
        internal Texture texture => m_Texture;
        public void SetMesh(Mesh mesh) { m_Mesh = mesh; }
        internal Mesh mesh => m_Mesh;
        public void Clear() { m_Mesh = null; m_Materials.Clear(); m_Texture = null; }
    }
}
