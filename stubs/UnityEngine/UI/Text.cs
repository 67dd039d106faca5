// Stand-in for Unity: the UI Text. Its text, font and font settings are real and mark layout/vertices dirty as Unity does;
// layout sizes and the mesh come from the stand-in TextGenerator (a character is fontSize tall and 0.5 * fontSize wide):
// preferredWidth is the longest line, preferredHeight the wrapped lines at the rect width, cachedTextGenerator holds the
// lines, characters and best-fit size of the last rebuild (or the last read of it, which populates it for the current rect).
namespace UnityEngine.UI
{
    public partial class Text : MaskableGraphic, ILayoutElement
    {
        [SerializeField] private Font m_Font;
        [SerializeField] private int m_FontSize = 14;
        [SerializeField] private FontStyle m_FontStyle = FontStyle.Normal;
        [SerializeField] private bool m_BestFit;
        [SerializeField] private int m_MinSize = 10;
        [SerializeField] private int m_MaxSize = 40;
        [SerializeField] private TextAnchor m_Alignment = TextAnchor.UpperLeft;
        [SerializeField] private bool m_AlignByGeometry;
        [SerializeField] private bool m_RichText = true;
        [SerializeField] private HorizontalWrapMode m_HorizontalOverflow = HorizontalWrapMode.Wrap;
        [SerializeField] private VerticalWrapMode m_VerticalOverflow = VerticalWrapMode.Truncate;
        [SerializeField] private float m_LineSpacing = 1f;
        [SerializeField] protected string m_Text = string.Empty;

        [System.NonSerialized] private TextGenerator m_TextCache;
        [System.NonSerialized] private TextGenerator m_TextCacheForLayout;
        [System.NonSerialized] private int m_CacheOwner;

        protected Text() { }

        /// <summary>The generator of the last mesh build, populated for the current rect and text.</summary>
        public TextGenerator cachedTextGenerator
        {
            // Unlike Unity, whose getter only returns or creates the generator, reading it here
            // also populates it for the current rect and text.
            get
            {
                var g = Cache(ref m_TextCache);
                g.Populate(m_Text, GetGenerationSettings(rectTransform.rect.size));
                return g;
            }
        }

        public TextGenerator cachedTextGeneratorForLayout => Cache(ref m_TextCacheForLayout);

        TextGenerator Cache(ref TextGenerator g)
        {
            // Copies made by Instantiate get their own generators.
            if (m_CacheOwner != GetInstanceID()) { m_TextCache = null; m_TextCacheForLayout = null; m_CacheOwner = GetInstanceID(); }
            return g ?? (g = new TextGenerator());
        }

        public override Texture mainTexture
        {
            get
            {
                if (m_Font != null && m_Font.material != null && m_Font.material.mainTexture != null) return m_Font.material.mainTexture;
                return base.mainTexture;
            }
        }

        public virtual string text
        {
            get => m_Text;
            set
            {
                // Clearing the text also marks the layout dirty here; Unity's Text marks only the
                // vertices dirty in that case.
                if (string.IsNullOrEmpty(value))
                {
                    if (string.IsNullOrEmpty(m_Text)) return;
                    m_Text = "";
                }
                else if (m_Text == value) return;
                else m_Text = value;
                SetVerticesDirty();
                SetLayoutDirty();
            }
        }

        public Font font { get => m_Font; set { if (m_Font == value) return; m_Font = value; SetAllDirty(); } }
        public int fontSize { get => m_FontSize; set { if (m_FontSize == value) return; m_FontSize = value; Changed(); } }
        public FontStyle fontStyle { get => m_FontStyle; set { if (m_FontStyle == value) return; m_FontStyle = value; Changed(); } }
        public bool resizeTextForBestFit { get => m_BestFit; set { if (m_BestFit == value) return; m_BestFit = value; Changed(); } }
        public int resizeTextMinSize { get => m_MinSize; set { if (m_MinSize == value) return; m_MinSize = value; Changed(); } }
        public int resizeTextMaxSize { get => m_MaxSize; set { if (m_MaxSize == value) return; m_MaxSize = value; Changed(); } }
        public TextAnchor alignment { get => m_Alignment; set { if (m_Alignment == value) return; m_Alignment = value; Changed(); } }
        public bool alignByGeometry { get => m_AlignByGeometry; set { if (m_AlignByGeometry == value) return; m_AlignByGeometry = value; SetVerticesDirty(); } }
        public HorizontalWrapMode horizontalOverflow { get => m_HorizontalOverflow; set { if (m_HorizontalOverflow == value) return; m_HorizontalOverflow = value; Changed(); } }
        public VerticalWrapMode verticalOverflow { get => m_VerticalOverflow; set { if (m_VerticalOverflow == value) return; m_VerticalOverflow = value; Changed(); } }
        public float lineSpacing { get => m_LineSpacing; set { if (m_LineSpacing == value) return; m_LineSpacing = value; Changed(); } }

        void Changed()
        {
            SetVerticesDirty();
            SetLayoutDirty();
        }

        public float pixelsPerUnit
        {
            get
            {
                var c = canvas;
                return c != null ? c.scaleFactor : 1f;
            }
        }

        public TextGenerationSettings GetGenerationSettings(Vector2 extents)
        {
            // scaleFactor is fixed at 1 in this stub, where Unity's Text passes pixelsPerUnit, so
            // canvas scaling never reaches the generator.
            return new TextGenerationSettings
            {
                generationExtents = extents,
                font = m_Font,
                fontSize = m_FontSize,
                fontStyle = m_FontStyle,
                color = color,
                lineSpacing = m_LineSpacing,
                richText = m_RichText,
                scaleFactor = 1f,
                textAnchor = m_Alignment,
                alignByGeometry = m_AlignByGeometry,
                resizeTextForBestFit = m_BestFit,
                resizeTextMinSize = m_MinSize,
                resizeTextMaxSize = m_MaxSize,
                updateBounds = false,
                verticalOverflow = m_VerticalOverflow,
                horizontalOverflow = m_HorizontalOverflow,
                pivot = rectTransform.pivot,
                generateOutOfBounds = false
            };
        }

        protected override void OnPopulateMesh(VertexHelper toFill)
        {
            // Quads are built even when the font is null, unlike Unity's Text, which returns
            // without touching the mesh then; no pixel-snapping offset or 1/pixelsPerUnit scale is
            // applied to the vertices either.
            toFill.Clear();
            var g = Cache(ref m_TextCache);
            g.Populate(m_Text, GetGenerationSettings(rectTransform.rect.size));
            var verts = g.verts;
            var quad = new UIVertex[4];
            for (int i = 0; i + 3 < verts.Count; i += 4)
            {
                for (int j = 0; j < 4; j++) quad[j] = verts[i + j];
                toFill.AddUIVertexQuad(quad);
            }
        }

        public virtual void CalculateLayoutInputHorizontal() { }
        public virtual void CalculateLayoutInputVertical() { }
        public virtual float minWidth => 0;
        public virtual float preferredWidth => cachedTextGeneratorForLayout.GetPreferredWidth(m_Text, GetGenerationSettings(Vector2.zero));
        public virtual float flexibleWidth => -1;
        public virtual float minHeight => 0;
        public virtual float preferredHeight => cachedTextGeneratorForLayout.GetPreferredHeight(m_Text, GetGenerationSettings(new Vector2(GetPixelAdjustedRect().size.x, 0f)));
        public virtual float flexibleHeight => -1;
        public virtual int layoutPriority => 0;
    }
}
