// Stand-in for Unity: Font, TextGenerator and their settings. There are no glyphs: every character is a box as tall as the
// font size and half as wide (0.5 em advance), lines are fontSize * lineSpacing apart. With that model the generator does
// real layout: word wrapping to the width, alignment in the rect, best fit between the min and max sizes, the line and
// character tables and one quad (4 vertices) per character, so preferred sizes and text mesh effects work from it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft = 0, UpperCenter = 1, UpperRight = 2, MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5, LowerLeft = 6, LowerCenter = 7, LowerRight = 8 }
    public enum FontStyle { Normal = 0, Bold = 1, Italic = 2, BoldAndItalic = 3 }
    public enum HorizontalWrapMode { Wrap = 0, Overflow = 1 }
    public enum VerticalWrapMode { Truncate = 0, Overflow = 1 }

    /// <summary>A font by name; glyph metrics are the stand-in's box model (see TextGenerator).</summary>
    public sealed partial class Font : Object
    {
        public Font() { }
        public Font(string name) { this.name = name; }

        int m_FontSize = 16;
        public Material material { get; set; }
        /// <summary>
        /// Always true in this stub; Unity reports false for fonts imported with fixed bitmap
        /// glyphs.
        /// </summary>
        public bool dynamic => true;
        public int fontSize => m_FontSize;
        public int lineHeight => m_FontSize;
    }

    public partial struct TextGenerationSettings
    {
        public Font font;
        public Color color;
        public int fontSize;
        public float lineSpacing;
        public bool richText;
        public float scaleFactor;
        public FontStyle fontStyle;
        public TextAnchor textAnchor;
        public bool alignByGeometry;
        public bool resizeTextForBestFit;
        public int resizeTextMinSize;
        public int resizeTextMaxSize;
        public bool updateBounds;
        public VerticalWrapMode verticalOverflow;
        public HorizontalWrapMode horizontalOverflow;
        public Vector2 generationExtents;
        public Vector2 pivot;
        public bool generateOutOfBounds;
    }

    public partial struct UILineInfo
    {
        public int startCharIdx;
        public int height;
        public float topY;
        public float leading;
    }

    public partial struct UICharInfo
    {
        public Vector2 cursorPos;
        public float charWidth;
    }

    public sealed partial class TextGenerator : IDisposable
    {
        internal const float AdvancePerEm = 0.5f;

        readonly List<UIVertex> m_Verts = new List<UIVertex>();
        readonly List<UICharInfo> m_Characters = new List<UICharInfo>();
        readonly List<UILineInfo> m_Lines = new List<UILineInfo>();
        string m_LastString;
        TextGenerationSettings m_LastSettings;
        bool m_HasGenerated;

        public TextGenerator() { }
        /// <summary>
        /// The capacity is ignored here; Unity uses it to size its buffers up front.
        /// </summary>
        public TextGenerator(int initialCapacity) { }

        public Rect rectExtents { get; private set; }
        public int fontSizeUsedForBestFit { get; private set; }
        public int vertexCount => m_Verts.Count;
        public int characterCount => m_Characters.Count;
        public int characterCountVisible { get; private set; }
        public IList<UIVertex> verts => m_Verts;
        public IList<UICharInfo> characters => m_Characters;
        public IList<UILineInfo> lines => m_Lines;

        public UICharInfo[] GetCharactersArray() => m_Characters.ToArray();
        public UILineInfo[] GetLinesArray() => m_Lines.ToArray();
        public void GetLines(List<UILineInfo> lines) { lines.Clear(); lines.AddRange(m_Lines); }

        /// <summary>
        /// Empty in this stub; Unity's generator frees its native buffers here.
        /// </summary>
        public void Dispose() { }

        public bool Populate(string str, TextGenerationSettings settings)
        {
            str = str ?? "";
            if (m_HasGenerated && str == m_LastString && SameSettings(settings, m_LastSettings)) return true;
            m_LastString = str;
            m_LastSettings = settings;
            m_HasGenerated = true;
            Generate(str, settings);
            return true;
        }

        /// <summary>Width of the longest line at the settings' font size, with no wrapping.</summary>
        public float GetPreferredWidth(string str, TextGenerationSettings settings)
        {
            int size = SizeOf(settings);
            float widest = 0f;
            foreach (var line in (str ?? "").Split('\n')) widest = Math.Max(widest, line.Length * size * AdvancePerEm);
            return widest;
        }

        /// <summary>Height of the lines the text wraps into at the settings' width (no wrapping when the width is 0).</summary>
        public float GetPreferredHeight(string str, TextGenerationSettings settings)
        {
            int size = SizeOf(settings);
            var lines = Wrap(str ?? "", size, settings.horizontalOverflow == HorizontalWrapMode.Wrap ? settings.generationExtents.x : 0f);
            return lines.Count * LineHeight(size, settings);
        }

        static int SizeOf(TextGenerationSettings s)
        {
            if (s.fontSize > 0) return s.fontSize;
            return s.font != null ? s.font.fontSize : 14;
        }

        static float LineHeight(int size, TextGenerationSettings s) => size * (s.lineSpacing == 0f ? 1f : s.lineSpacing);

        static bool SameSettings(TextGenerationSettings a, TextGenerationSettings b)
        {
            // richText, alignByGeometry, scaleFactor, updateBounds and generateOutOfBounds are
            // left out of the comparison, so a call that changes only those reuses the last
            // result, whereas Unity's generator compares the whole settings struct.
            return a.font == b.font && a.color == b.color && a.fontSize == b.fontSize && a.lineSpacing == b.lineSpacing &&
                   a.fontStyle == b.fontStyle && a.textAnchor == b.textAnchor && a.resizeTextForBestFit == b.resizeTextForBestFit &&
                   a.resizeTextMinSize == b.resizeTextMinSize && a.resizeTextMaxSize == b.resizeTextMaxSize &&
                   a.verticalOverflow == b.verticalOverflow && a.horizontalOverflow == b.horizontalOverflow &&
                   a.generationExtents == b.generationExtents && a.pivot == b.pivot;
        }

        /// <summary>Line start indices. A line ends at a '\n' (which belongs to it) or where the next word would pass the width;
        /// a word longer than the width is cut between characters.</summary>
        static List<int> Wrap(string str, int size, float width)
        {
            var starts = new List<int> { 0 };
            float advance = size * AdvancePerEm;
            int lineStart = 0;
            int lastBreak = -1; // index after the last space of the line
            for (int i = 0; i < str.Length; i++)
            {
                char c = str[i];
                if (c == '\n')
                {
                    lineStart = i + 1;
                    lastBreak = -1;
                    starts.Add(lineStart);
                    continue;
                }
                if (c == ' ')
                {
                    lastBreak = i + 1;
                    continue;
                }
                if (width > 0f && (i + 1 - lineStart) * advance > width + 0.001f && i > lineStart)
                {
                    lineStart = lastBreak > lineStart ? lastBreak : i;
                    lastBreak = -1;
                    starts.Add(lineStart);
                }
            }
            return starts;
        }

        void Generate(string str, TextGenerationSettings settings)
        {
            m_Verts.Clear();
            m_Characters.Clear();
            m_Lines.Clear();

            // scaleFactor, fontStyle and richText are never read in this stub: sizes are not
            // scaled, bold adds no width and markup tags are laid out as ordinary characters,
            // while Unity's generator applies all three.
            Vector2 extents = settings.generationExtents;
            bool wrap = settings.horizontalOverflow == HorizontalWrapMode.Wrap && extents.x > 0f;
            int size = SizeOf(settings);
            List<int> starts = Wrap(str, size, wrap ? extents.x : 0f);

            if (settings.resizeTextForBestFit)
            {
                int max = Math.Max(settings.resizeTextMaxSize, 1);
                int min = Math.Max(Math.Min(settings.resizeTextMinSize, max), 1);
                size = min;
                for (int s = max; s >= min; s--)
                {
                    var st = Wrap(str, s, wrap ? extents.x : 0f);
                    float w = 0f;
                    for (int l = 0; l < st.Count; l++) w = Math.Max(w, LineWidth(str, st, l, s));
                    bool fitsHeight = st.Count * LineHeight(s, settings) <= extents.y + 0.001f;
                    bool fitsWidth = wrap || w <= extents.x + 0.001f;
                    if (fitsHeight && fitsWidth) { size = s; break; }
                }
                starts = Wrap(str, size, wrap ? extents.x : 0f);
            }
            fontSizeUsedForBestFit = size;

            float advance = size * AdvancePerEm;
            float lineHeight = LineHeight(size, settings);
            var rect = new Rect(-settings.pivot.x * extents.x, -settings.pivot.y * extents.y, extents.x, extents.y);
            float hAlign = (int)settings.textAnchor % 3 * 0.5f;
            float vAlign = (int)settings.textAnchor / 3 * 0.5f;
            float total = starts.Count * lineHeight;
            float top = rect.yMax - (rect.height - total) * vAlign;
            Color32 color = settings.color;
            bool truncate = settings.verticalOverflow == VerticalWrapMode.Truncate && extents.y > 0f;

            int visible = 0;
            float minX = float.MaxValue, maxX = float.MinValue, minY = float.MaxValue, maxY = float.MinValue;
            for (int l = 0; l < starts.Count; l++)
            {
                float lineTop = top - l * lineHeight;
                m_Lines.Add(new UILineInfo { startCharIdx = starts[l], height = (int)Math.Round(lineHeight), topY = lineTop, leading = lineHeight - size });
                int end = l + 1 < starts.Count ? starts[l + 1] : str.Length;
                float x = rect.xMin + (rect.width - LineWidth(str, starts, l, size)) * hAlign;
                // Lines cut off by Truncate still get their quads and character entries here; only
                // characterCountVisible and rectExtents leave them out, whereas Unity's generator
                // emits no geometry for truncated lines.
                bool lineVisible = !truncate || lineTop - size >= rect.yMin - 0.001f;
                for (int i = starts[l]; i < end; i++)
                {
                    char c = str[i];
                    bool blank = char.IsWhiteSpace(c);
                    float w = c == '\n' ? 0f : advance;
                    m_Characters.Add(new UICharInfo { cursorPos = new Vector2(x, lineTop), charWidth = w });
                    float x1 = blank ? x : x + w;
                    float bottom = blank ? lineTop : lineTop - size;
                    AddQuad(new Vector3(x, lineTop), new Vector3(x1, bottom), color);
                    if (lineVisible && !blank)
                    {
                        visible++;
                        minX = Math.Min(minX, x); maxX = Math.Max(maxX, x1); minY = Math.Min(minY, bottom); maxY = Math.Max(maxY, lineTop);
                    }
                    x += w;
                }
            }
            float endTop = top - (starts.Count - 1) * lineHeight;
            float endX = str.Length > 0 && m_Characters.Count > 0 ? m_Characters[m_Characters.Count - 1].cursorPos.x + m_Characters[m_Characters.Count - 1].charWidth : rect.xMin + rect.width * hAlign;
            m_Characters.Add(new UICharInfo { cursorPos = new Vector2(endX, endTop), charWidth = 0f });
            characterCountVisible = visible;
            rectExtents = visible > 0 ? Rect.MinMaxRect(minX, minY, maxX, maxY) : new Rect(0, 0, 0, 0);
        }

        static float LineWidth(string str, List<int> starts, int line, int size)
        {
            int end = line + 1 < starts.Count ? starts[line + 1] : str.Length;
            int count = 0;
            // Trailing spaces and the line's '\n' take no room at the line end.
            int last = end - 1;
            while (last >= starts[line] && (str[last] == '\n' || str[last] == ' ')) last--;
            count = last - starts[line] + 1;
            return Math.Max(0, count) * size * AdvancePerEm;
        }

        void AddQuad(Vector3 topLeft, Vector3 bottomRight, Color32 color)
        {
            var v = UIVertex.simpleVert;
            v.color = color;
            v.position = new Vector3(topLeft.x, topLeft.y); v.uv0 = new Vector2(0, 1); m_Verts.Add(v);
            v.position = new Vector3(bottomRight.x, topLeft.y); v.uv0 = new Vector2(1, 1); m_Verts.Add(v);
            v.position = new Vector3(bottomRight.x, bottomRight.y); v.uv0 = new Vector2(1, 0); m_Verts.Add(v);
            v.position = new Vector3(topLeft.x, bottomRight.y); v.uv0 = new Vector2(0, 0); m_Verts.Add(v);
        }
    }
}
