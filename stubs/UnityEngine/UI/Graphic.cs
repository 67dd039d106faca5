// Stand-in for Unity: Graphic and MaskableGraphic for real except drawing. A Graphic keeps its colour, material and raycast
// target, marks its layout (LayoutRebuilder) and its vertices/material (CanvasUpdateRegistry) dirty as Unity does, and on
// the graphic rebuild builds its mesh: OnPopulateMesh(VertexHelper), then every enabled IMeshModifier on the object
// (BaseMeshEffect), stored on the CanvasRenderer. depth is its draw order under the root canvas. CrossFadeColor/Alpha set the
// CanvasRenderer colour at once (no tween).
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [DisallowMultipleComponent]
    [RequireComponent(typeof(RectTransform))]
    [RequireComponent(typeof(CanvasRenderer))]
    public abstract partial class Graphic : UIBehaviour, ICanvasElement
    {
        static readonly List<Graphic> s_Enabled = new List<Graphic>();
        static Material s_DefaultUI;

        static Graphic() { EngineHost.ResetHooks += () => { s_Enabled.Clear(); s_DefaultUI = null; }; }

        [SerializeField] protected Material m_Material;
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private bool m_RaycastTarget = true;

        [System.NonSerialized] private RectTransform m_RectTransform;
        [System.NonSerialized] private CanvasRenderer m_CanvasRenderer;
        [System.NonSerialized] private bool m_VertsDirty;
        [System.NonSerialized] private bool m_MaterialDirty;
        [System.NonSerialized] private Mesh m_Mesh;
        [System.NonSerialized] private int m_MeshOwner;

        protected static Mesh s_Mesh;
        protected static VertexHelper s_VertexHelper = new VertexHelper();

        protected Graphic() { }

        internal static List<Graphic> Enabled => new List<Graphic>(s_Enabled);

        public static Material defaultGraphicMaterial => s_DefaultUI != null ? s_DefaultUI : (s_DefaultUI = Canvas.GetDefaultCanvasMaterial());

        public virtual Color color
        {
            get => m_Color;
            set { if (m_Color == value) return; m_Color = value; SetVerticesDirty(); }
        }

        public virtual bool raycastTarget { get => m_RaycastTarget; set => m_RaycastTarget = value; }

        public RectTransform rectTransform => m_RectTransform != null ? m_RectTransform : (m_RectTransform = transform as RectTransform);

        /// <summary>The nearest enabled Canvas on this object or above.</summary>
        public Canvas canvas
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    var c = t.GetComponent<Canvas>();
                    if (c != null && c.isActiveAndEnabled) return c;
                }
                return null;
            }
        }

        public CanvasRenderer canvasRenderer
        {
            get
            {
                if (m_CanvasRenderer == null)
                {
                    m_CanvasRenderer = GetComponent<CanvasRenderer>();
                    if (m_CanvasRenderer == null) m_CanvasRenderer = gameObject.AddComponent<CanvasRenderer>();
                }
                return m_CanvasRenderer;
            }
        }

        /// <summary>Draw order under the root canvas (depth-first, siblings in order), -1 when not drawn.</summary>
        public int depth
        {
            get
            {
                if (!IsActive()) return -1;
                var c = canvas;
                if (c == null) return -1;
                int index = 0;
                return Order(c.rootCanvas.transform, ref index);
            }
        }

        int Order(Transform t, ref int index)
        {
            if (!t.gameObject.activeInHierarchy) return -1;
            var g = t.GetComponent<Graphic>();
            if (g != null && g.isActiveAndEnabled)
            {
                if (g == this) return index;
                index++;
            }
            for (int i = 0; i < t.childCount; i++)
            {
                int found = Order(t.GetChild(i), ref index);
                if (found >= 0) return found;
            }
            return -1;
        }

        public virtual Material defaultMaterial => defaultGraphicMaterial;

        public virtual Material material
        {
            get => m_Material != null ? m_Material : defaultMaterial;
            set { if (m_Material == value) return; m_Material = value; SetMaterialDirty(); }
        }

        public virtual Material materialForRendering
        {
            get
            {
                Material m = material;
                // Modifier components on disabled behaviours are skipped here. Unity's Graphic
                // passes the material through every IMaterialModifier on the object with no
                // enabled check, and leaves an inactive modifier to hand the material back
                // unchanged itself.
                foreach (var c in GetComponents<Component>())
                    if (c is IMaterialModifier mod && (!(c is Behaviour b) || b.isActiveAndEnabled)) m = mod.GetModifiedMaterial(m);
                return m;
            }
        }

        public virtual Texture mainTexture
        {
            get
            {
                // In this stub, a set material's main texture comes first, and the white texture
                // is the fallback. Unity's base Graphic always returns the white texture and
                // leaves other textures to subclasses that override mainTexture.
                Texture t = m_Material != null ? m_Material.mainTexture : null;
                return t != null ? t : Texture2D.whiteTexture;
            }
        }

        public virtual void SetAllDirty()
        {
            SetLayoutDirty();
            SetVerticesDirty();
            SetMaterialDirty();
        }

        public virtual void SetLayoutDirty()
        {
            if (!IsActive()) return;
            LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
        }

        public virtual void SetVerticesDirty()
        {
            if (!IsActive()) return;
            m_VertsDirty = true;
            CanvasUpdateRegistry.RegisterCanvasElementForGraphicRebuild(this);
        }

        public virtual void SetMaterialDirty()
        {
            if (!IsActive()) return;
            m_MaterialDirty = true;
            CanvasUpdateRegistry.RegisterCanvasElementForGraphicRebuild(this);
        }

        protected override void OnRectTransformDimensionsChange()
        {
            if (!gameObject.activeInHierarchy) return;
            SetVerticesDirty();
            if (!CanvasUpdateRegistry.IsRebuildingLayout()) SetLayoutDirty();
        }

        protected override void OnBeforeTransformParentChanged()
        {
            LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
        }

        protected override void OnTransformParentChanged()
        {
            base.OnTransformParentChanged();
            if (!IsActive()) return;
            SetAllDirty();
        }

        protected override void OnCanvasHierarchyChanged()
        {
            if (IsActive()) SetAllDirty();
        }

        public virtual void Rebuild(CanvasUpdate update)
        {
            if (canvasRenderer.cull) return;
            if (update != CanvasUpdate.PreRender) return;
            if (m_VertsDirty) { UpdateGeometry(); m_VertsDirty = false; }
            if (m_MaterialDirty) { UpdateMaterial(); m_MaterialDirty = false; }
        }

        public virtual void LayoutComplete() { }
        public virtual void GraphicUpdateComplete() { }

        protected virtual void UpdateMaterial()
        {
            if (!IsActive()) return;
            canvasRenderer.materialCount = 1;
            canvasRenderer.SetMaterial(materialForRendering, 0);
            canvasRenderer.SetTexture(mainTexture);
        }

        protected virtual void UpdateGeometry()
        {
            var vh = new VertexHelper();
            Rect r = rectTransform.rect;
            if (r.width >= 0 && r.height >= 0) OnPopulateMesh(vh);
            foreach (var c in GetComponents<Component>())
            {
                if (!(c is IMeshModifier modifier)) continue;
                // Disabled modifier behaviours are skipped here. Unity calls ModifyMesh on every
                // IMeshModifier component on the object and relies on an inactive effect to return
                // early on its own.
                if (c is Behaviour b && !b.isActiveAndEnabled) continue;
                modifier.ModifyMesh(vh);
            }
            // A copy made by Instantiate may share the original's mesh: it gets its own.
            if (m_Mesh == null || m_MeshOwner != GetInstanceID()) { m_Mesh = new Mesh { name = "UI Mesh" }; m_MeshOwner = GetInstanceID(); }
            vh.FillMesh(m_Mesh);
            s_Mesh = m_Mesh;
            canvasRenderer.SetMesh(m_Mesh);
        }

        /// <summary>A quad over the rect in the graphic's colour.</summary>
        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            Rect r = GetPixelAdjustedRect();
            Color32 c = color;
            vh.Clear();
            vh.AddVert(new Vector3(r.xMin, r.yMin), c, new Vector2(0f, 0f));
            vh.AddVert(new Vector3(r.xMin, r.yMax), c, new Vector2(0f, 1f));
            vh.AddVert(new Vector3(r.xMax, r.yMax), c, new Vector2(1f, 1f));
            vh.AddVert(new Vector3(r.xMax, r.yMin), c, new Vector2(1f, 0f));
            vh.AddTriangle(0, 1, 2);
            vh.AddTriangle(2, 3, 0);
        }

        public virtual void SetNativeSize() { }

        /// <summary>False when a CanvasGroup (or other raycast filter) above blocks raycasts.</summary>
        public virtual bool Raycast(Vector2 sp, Camera eventCamera)
        {
            if (!isActiveAndEnabled) return false;
            bool groupsDone = false;
            for (Transform t = transform; t != null; t = t.parent)
            {
                foreach (var c in t.GetComponents<Component>())
                {
                    if (!(c is ICanvasRaycastFilter filter)) continue;
                    if (c is Behaviour b && !b.isActiveAndEnabled) continue;
                    if (c is CanvasGroup group)
                    {
                        if (groupsDone) continue;
                        if (!group.IsRaycastLocationValid(sp, eventCamera)) return false;
                        if (group.ignoreParentGroups) groupsDone = true;
                    }
                    else if (!filter.IsRaycastLocationValid(sp, eventCamera)) return false;
                }
                var cv = t.GetComponent<Canvas>();
                if (cv != null && cv.isActiveAndEnabled && cv.overrideSorting) break;
            }
            return true;
        }

        /// <summary>
        /// This stub always returns the plain rect. In Unity, the rect is snapped to whole pixels
        /// when the graphic sits under a screen-space canvas with pixelPerfect on.
        /// </summary>
        public Rect GetPixelAdjustedRect() => rectTransform.rect;

        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
        {
            CrossFadeColor(targetColor, duration, ignoreTimeScale, useAlpha, true);
        }

        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha, bool useRGB)
        {
            if (canvasRenderer == null || (!useRGB && !useAlpha)) return;
            Color current = canvasRenderer.GetColor();
            if (!useRGB) { targetColor.r = current.r; targetColor.g = current.g; targetColor.b = current.b; }
            if (!useAlpha) targetColor.a = current.a;
            canvasRenderer.SetColor(targetColor);
        }

        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            CrossFadeColor(new Color(1f, 1f, 1f, alpha), duration, ignoreTimeScale, true, false);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (!s_Enabled.Contains(this)) s_Enabled.Add(this);
            UIHierarchy.DriveCanvasAbove(transform);
            SetAllDirty();
        }

        protected override void OnDisable()
        {
            s_Enabled.Remove(this);
            CanvasUpdateRegistry.UnRegisterCanvasElementForRebuild(this);
            if (m_CanvasRenderer != null) m_CanvasRenderer.Clear();
            LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
            base.OnDisable();
        }

        protected override void OnDidApplyAnimationProperties() { SetAllDirty(); }
    }

    public interface IMaterialModifier
    {
        Material GetModifiedMaterial(Material baseMaterial);
    }

    public interface IMaskable
    {
        void RecalculateMasking();
    }

    public interface IClippable
    {
        GameObject gameObject { get; }
        void RecalculateClipping();
        RectTransform rectTransform { get; }
        void Cull(Rect clipRect, bool validRect);
        void SetClipRect(Rect value, bool validRect);
    }

    /// <summary>A Graphic that masks could clip; no masks are simulated, so clipping never hides anything.</summary>
    public abstract partial class MaskableGraphic : Graphic, IClippable, IMaskable, IMaterialModifier
    {
        [System.Serializable] public partial class CullStateChangedEvent : UnityEvent<bool> { }

        [SerializeField] private CullStateChangedEvent m_OnCullStateChanged = new CullStateChangedEvent();

        protected MaskableGraphic() { }


        public virtual Material GetModifiedMaterial(Material baseMaterial) => baseMaterial;
        public virtual void RecalculateClipping() { }
        public virtual void RecalculateMasking() { }
        public virtual void Cull(Rect clipRect, bool validRect)
        {
            // This stub tests the clip rect against the graphic's local rect. Unity tests it
            // against the graphic's rect in root-canvas space, so the same clip rect can give a
            // different cull result here.
            bool cull = !validRect || !clipRect.Overlaps(rectTransform.rect);
            if (canvasRenderer.cull == cull) return;
            canvasRenderer.cull = cull;
            m_OnCullStateChanged.Invoke(cull);
            SetVerticesDirty();
        }
        public virtual void SetClipRect(Rect clipRect, bool validRect) { }
    }
}
