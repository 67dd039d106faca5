// Stand-in for Unity: Image and RawImage. Real: sprite/overrideSprite, colour, fillAmount (clamped), preserveAspect, type,
// SetNativeSize from the sprite rect (or texture and uvRect), preferred sizes for layout, and the mesh: a quad (keeping the
// sprite's aspect when asked) with the sprite's uvs; Filled horizontal/vertical fill cuts the quad at fillAmount. Sliced,
// tiled and radial fill give the plain quad (radial: none at fillAmount 0).

namespace UnityEngine.UI
{
    public partial class Image : MaskableGraphic, ILayoutElement, ICanvasRaycastFilter
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }
        public enum OriginHorizontal { Left, Right }
        public enum OriginVertical { Bottom, Top }

        [SerializeField] private Sprite m_Sprite;
        [System.NonSerialized] private Sprite m_OverrideSprite;
        [SerializeField] private Type m_Type = Type.Simple;
        [SerializeField] private bool m_PreserveAspect;
        [SerializeField] private FillMethod m_FillMethod = FillMethod.Radial360;
        [SerializeField] private float m_FillAmount = 1.0f;
        [SerializeField] private int m_FillOrigin;

        protected Image() { }

        public Sprite sprite
        {
            get => m_Sprite;
            set { if (m_Sprite == value) return; m_Sprite = value; SetAllDirty(); }
        }

        public Sprite overrideSprite
        {
            get => activeSprite;
            set { if (m_OverrideSprite == value) return; m_OverrideSprite = value; SetAllDirty(); }
        }

        Sprite activeSprite => m_OverrideSprite != null ? m_OverrideSprite : m_Sprite;

        public Type type { get => m_Type; set { if (m_Type == value) return; m_Type = value; SetVerticesDirty(); } }
        public bool preserveAspect { get => m_PreserveAspect; set { if (m_PreserveAspect == value) return; m_PreserveAspect = value; SetVerticesDirty(); } }
        public float fillAmount { get => m_FillAmount; set { float v = Mathf.Clamp01(value); if (m_FillAmount == v) return; m_FillAmount = v; SetVerticesDirty(); } }

        /// <summary>Sprite pixels per canvas unit (the sprite's pixels per unit over the canvas' reference, 100).</summary>
        public float pixelsPerUnit
        {
            get
            {
                float spritePpu = activeSprite != null ? activeSprite.pixelsPerUnit : 100f;
                var c = canvas;
                float reference = c != null ? c.referencePixelsPerUnit : 100f;
                return reference > 0f ? spritePpu / reference : 1f;
            }
        }

        public override Texture mainTexture
        {
            get
            {
                var s = activeSprite;
                if (s != null && s.texture != null) return s.texture;
                return base.mainTexture;
            }
        }

        public override void SetNativeSize()
        {
            var s = activeSprite;
            if (s == null) return;
            Rect r = s.rect;
            rectTransform.anchorMax = rectTransform.anchorMin;
            rectTransform.sizeDelta = new Vector2(r.width / pixelsPerUnit, r.height / pixelsPerUnit);
            SetAllDirty();
        }

        public virtual void CalculateLayoutInputHorizontal() { }
        public virtual void CalculateLayoutInputVertical() { }
        public virtual float minWidth => 0;
        /// <summary>
        /// Unity takes the preferred size of Sliced and Tiled images from the sprite's border
        /// minimum size rather than its full rect, but this stub uses the full rect for every type.
        /// </summary>
        public virtual float preferredWidth => activeSprite == null ? 0 : activeSprite.rect.width / pixelsPerUnit;
        public virtual float flexibleWidth => -1;
        public virtual float minHeight => 0;
        public virtual float preferredHeight => activeSprite == null ? 0 : activeSprite.rect.height / pixelsPerUnit;
        public virtual float flexibleHeight => -1;
        public virtual int layoutPriority => 0;

        /// <summary>
        /// Always true in this stub. Unity also returns true at its default alpha hit-test
        /// threshold of 0, but when that threshold is raised it tests the sprite's alpha at the
        /// point, a setting this stub lacks.
        /// </summary>
        public virtual bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera) => true;

        /// <summary>
        /// Unity insets the drawn quad by the sprite's padding, the transparent border trimmed away
        /// when the sprite is packed. This stub always spans the whole aspect-adjusted rect, so a
        /// padded sprite's trimmed texture stretches to the rect's edges.
        /// </summary>
        protected override void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
            Rect r = DrawingRect();
            Vector4 uv = OuterUV();
            if (m_Type == Type.Filled)
            {
                if (m_FillAmount <= 0f) return;
                if (m_FillMethod == FillMethod.Horizontal)
                {
                    float w = r.width * m_FillAmount, uw = (uv.z - uv.x) * m_FillAmount;
                    if (m_FillOrigin == (int)OriginHorizontal.Right) { r.xMin = r.xMax - w; uv.x = uv.z - uw; }
                    else { r.width = w; uv.z = uv.x + uw; }
                }
                else if (m_FillMethod == FillMethod.Vertical)
                {
                    float h = r.height * m_FillAmount, uh = (uv.w - uv.y) * m_FillAmount;
                    if (m_FillOrigin == (int)OriginVertical.Top) { r.yMin = r.yMax - h; uv.y = uv.w - uh; }
                    else { r.height = h; uv.w = uv.y + uh; }
                }
            }
            Color32 c = color;
            vh.AddVert(new Vector3(r.xMin, r.yMin), c, new Vector2(uv.x, uv.y));
            vh.AddVert(new Vector3(r.xMin, r.yMax), c, new Vector2(uv.x, uv.w));
            vh.AddVert(new Vector3(r.xMax, r.yMax), c, new Vector2(uv.z, uv.w));
            vh.AddVert(new Vector3(r.xMax, r.yMin), c, new Vector2(uv.z, uv.y));
            vh.AddTriangle(0, 1, 2);
            vh.AddTriangle(2, 3, 0);
        }

        Vector4 OuterUV()
        {
            var s = activeSprite;
            if (s == null || s.texture == null || s.texture.width == 0 || s.texture.height == 0) return new Vector4(0, 0, 1, 1);
            Rect t = s.textureRect;
            float w = s.texture.width, h = s.texture.height;
            return new Vector4(t.xMin / w, t.yMin / h, t.xMax / w, t.yMax / h);
        }

        /// <summary>The rect, narrowed around the pivot to the sprite's aspect when preserveAspect is on.</summary>
        Rect DrawingRect()
        {
            Rect r = GetPixelAdjustedRect();
            var s = activeSprite;
            if (!m_PreserveAspect || s == null || s.rect.height <= 0f || r.height <= 0f) return r;
            float spriteRatio = s.rect.width / s.rect.height;
            float rectRatio = r.width / r.height;
            Vector2 pivot = rectTransform.pivot;
            if (spriteRatio > rectRatio)
            {
                float h = r.width / spriteRatio;
                r.y += (r.height - h) * pivot.y;
                r.height = h;
            }
            else
            {
                float w = r.height * spriteRatio;
                r.x += (r.width - w) * pivot.x;
                r.width = w;
            }
            return r;
        }
    }

    public partial class RawImage : MaskableGraphic
    {
        [SerializeField] private Texture m_Texture;
        [SerializeField] private Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);

        protected RawImage() { }

        public override Texture mainTexture
        {
            get
            {
                if (m_Texture != null) return m_Texture;
                return base.mainTexture;
            }
        }

        public Texture texture
        {
            get => m_Texture;
            set { if (m_Texture == value) return; m_Texture = value; SetVerticesDirty(); SetMaterialDirty(); }
        }

        public Rect uvRect
        {
            get => m_UVRect;
            set { if (m_UVRect == value) return; m_UVRect = value; SetVerticesDirty(); }
        }

        public override void SetNativeSize()
        {
            Texture t = mainTexture;
            if (t == null) return;
            int w = Mathf.RoundToInt(t.width * uvRect.width);
            int h = Mathf.RoundToInt(t.height * uvRect.height);
            rectTransform.anchorMax = rectTransform.anchorMin;
            rectTransform.sizeDelta = new Vector2(w, h);
        }

        protected override void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
            Rect r = GetPixelAdjustedRect();
            Rect uv = m_UVRect;
            Color32 c = color;
            vh.AddVert(new Vector3(r.xMin, r.yMin), c, new Vector2(uv.xMin, uv.yMin));
            vh.AddVert(new Vector3(r.xMin, r.yMax), c, new Vector2(uv.xMin, uv.yMax));
            vh.AddVert(new Vector3(r.xMax, r.yMax), c, new Vector2(uv.xMax, uv.yMax));
            vh.AddVert(new Vector3(r.xMax, r.yMin), c, new Vector2(uv.xMax, uv.yMin));
            vh.AddTriangle(0, 1, 2);
            vh.AddTriangle(2, 3, 0);
        }
    }
}
