/*
 * Checks layout helpers under a Canvas: preferred heights taken from an image's aspect,
 * incompressible text, aspect fitters, grid cell sizing, screen-sized world canvases, automatic
 * font size, and mesh effects that flip or justify text lines. UI creates a RectTransform object
 * under a parent and returns the requested component, reusing one already present. Column builds a
 * vertical layout group that controls its children's heights without expanding them. Most tests
 * run two frames before reading sizes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class PulpUiLayoutTests : PulpUiTest
    {
        [Fact]
        public void PicturesInAColumnTakeTheHeightOfTheirAspect()
        {
            RectTransform column = Column(300, 600);
            Image photo = UI<Image>("Photo", column);
            // A 100x50 sprite has aspect 2, so in the 300-wide column its preferred height is 300
            // / 2 = 150.
            photo.sprite = SpriteOf(100, 50);
            photo.gameObject.AddComponent<ImageAspectBasedPreferredHeight>();
            RawImage video = UI<RawImage>("Video", column);
            // The 200x100 texture also gives 150, and the banner's fixed aspect of 3 gives 300 / 3
            // = 100.
            video.texture = new Texture2D(200, 100);
            video.gameObject.AddComponent<RawImageAspectBasedPreferredHeight>();
            UI<RectTransform>("Banner", column).gameObject.AddComponent<FixedAspectBasedPreferredHeight>().aspect = 3;
            EngineHost.RunFrames(2);

            Assert.Equal(new[] { 150f, 150f, 100f }, Heights(column));
            // EvaluateHeightOf returns the same 150 that the layout gave the photo.
            Assert.Equal(150f, LayoutUtils.EvaluateHeightOf(photo.rectTransform));
        }

        [Fact]
        public void AnIncompressibleCaptionKeepsItsHeightInATightColumn()
        {
            RectTransform column = Column(300, 100);
            // With aspect 2, the banner would prefer 300 / 2 = 150, more than the 100-high column
            // holds.
            UI<RectTransform>("Banner", column).gameObject.AddComponent<FixedAspectBasedPreferredHeight>().aspect = 2;
            Text caption = UI<Text>("Caption", column);
            caption.text = "Two\nlines";
            caption.fontSize = 20;
            caption.gameObject.AddComponent<IncompressibleHeight>();
            EngineHost.RunFrames(2);

            Assert.Equal(caption.preferredHeight, caption.rectTransform.rect.height);
            // The caption keeps its full preferred height, and the banner gets what is left of the
            // 100.
            Assert.Equal(100 - caption.preferredHeight, Heights(column)[0]);
            Assert.Equal(Heights(column)[0], LayoutUtils.EvaluateHeightOf((RectTransform)column.GetChild(0)));
        }

        [Fact]
        public void AnImageFitterKeepsTheAspectOfItsPicture()
        {
            RectTransform canvas = UI<Canvas>("Canvas", null).GetComponent<RectTransform>();
            Image photo = UI<Image>("Photo", canvas);
            // WidthControlsHeight makes the height follow the width and the aspect, so the height
            // of 10 set below is overwritten.
            photo.gameObject.AddComponent<AspectRatioFitter>().aspectMode = AspectRatioFitter.AspectMode.WidthControlsHeight;
            photo.gameObject.AddComponent<ImageAspectRatioFitter>();
            photo.rectTransform.sizeDelta = new Vector2(300, 10);
            photo.sprite = SpriteOf(100, 50);
            EngineHost.RunFrames(2);
            // A width of 300 over the sprite's aspect of 2 gives a height of 150.
            Assert.Equal(150f, photo.rectTransform.rect.height);

            RawImage video = UI<RawImage>("Video", canvas);
            video.gameObject.AddComponent<AspectRatioFitter>().aspectMode = AspectRatioFitter.AspectMode.HeightControlsWidth;
            video.gameObject.AddComponent<RawImageAspectRatioFitter>();
            video.rectTransform.sizeDelta = new Vector2(10, 90);
            video.texture = new Texture2D(160, 90);
            EngineHost.RunFrames(2);
            // A height of 90 times the texture's 160/90 aspect gives a width of 160.
            Assert.Equal(160f, video.rectTransform.rect.width);
        }

        [Fact]
        public void GridCellsFitTheirContentOrTheColumns()
        {
            RectTransform canvas = UI<Canvas>("Canvas", null).GetComponent<RectTransform>();
            GridLayoutGroup tags = UI<GridLayoutGroup>("Tags", canvas);
            // Horizontal preferred fit sizes every cell to the widest tag.
            tags.gameObject.AddComponent<GridCellsContentSizeFitter>().horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
            foreach (string tag in new[] { "red", "turquoise", "blue" })
                UI<Text>(tag, tags.transform).text = tag;
            GridLayoutGroup gallery = UI<GridLayoutGroup>("Gallery", canvas);
            gallery.GetComponent<RectTransform>().sizeDelta = new Vector2(300, 400);
            gallery.constraint = GridLayoutGroup.Constraint.FixedColumnCount;
            gallery.constraintCount = 3;
            gallery.gameObject.AddComponent<AutoGridCellSize>().CellAspectRatio = 2;
            EngineHost.RunFrames(2);

            // Child 1 is "turquoise", the longest tag, so its preferred width sets the cell width.
            Assert.Equal(LayoutUtility.GetPreferredWidth((RectTransform)tags.transform.GetChild(1)), tags.cellSize.x);
            // 300 wide over 3 columns gives cells 100 wide, and aspect 2 gives a height of 50.
            Assert.Equal(new Vector2(100, 50), gallery.cellSize);
        }

        [Fact]
        public void SizesFollowTheScreenAndTheRect()
        {
            EngineHost.SetScreenSize(1024, 768);
            Canvas world = UI<Canvas>("World", null);
            world.renderMode = RenderMode.WorldSpace;
            world.gameObject.AddComponent<ScreenSizedWorldCanvas>();
            Canvas hud = UI<Canvas>("Hud", null);
            hud.renderMode = RenderMode.WorldSpace;
            // Only the height of 600 matters here; the expected width is 600 × 1024 / 768 = 800,
            // matching the screen's aspect.
            hud.GetComponent<RectTransform>().sizeDelta = new Vector2(10, 600);
            hud.gameObject.AddComponent<ScreenAspectedWorldCanvas>();
            Text title = UI<Text>("Title", world.GetComponent<RectTransform>());
            title.rectTransform.sizeDelta = new Vector2(200, 40);
            // A ratio of 0.5 on the 40-high rect gives the font size 20.
            title.gameObject.AddComponent<AutoFontSize>().ratio = 0.5f;
            EngineHost.RunFrame();

            Assert.Equal(new Vector2(1024, 768), world.GetComponent<RectTransform>().rect.size);
            Assert.Equal(800f, hud.GetComponent<RectTransform>().rect.width);
            Assert.Equal(20, title.fontSize);
            EngineHost.SetScreenSize(800, 600);
            EngineHost.RunFrame();
            // The world canvas follows the new screen size on the next frame.
            Assert.Equal(new Vector2(800, 600), world.GetComponent<RectTransform>().rect.size);
        }

        [Fact]
        public void TextEffectsFlipTheLinesAndJustifyThem()
        {
            RectTransform canvas = UI<Canvas>("Canvas", null).GetComponent<RectTransform>();
            Text arabic = UI<Text>("Arabic", canvas);
            arabic.rectTransform.sizeDelta = new Vector2(300, 100);
            arabic.text = "1\n2\n3";
            arabic.lineSpacing = 1.2f;
            arabic.gameObject.AddComponent<FlipLines>();
            Text justified = UI<Text>("Justified", canvas);
            justified.rectTransform.sizeDelta = new Vector2(300, 100);
            justified.text = "abcde";
            justified.gameObject.AddComponent<Justify>();
            EngineHost.RunFrame();

            List<UIVertex> lines = Mesh(arabic);
            // Each quad yields six stream vertices, so entries 0, 12 and 24 belong to characters
            // 0, 2 and 4, the digits 1, 2 and 3, with the newlines taking quads 1 and 3. After the
            // flip, the first line sits lowest.
            Assert.True(lines[0].position.y < lines[12].position.y && lines[12].position.y < lines[24].position.y);
            List<UIVertex> plain = Mesh(justified, withEffects: false), spread = Mesh(justified);
            // Justify leaves the first character where it was.
            Assert.Equal(plain[0].position, spread[0].position);
            // Entry 6 is the second character's first vertex, which moves right as the text is
            // spread.
            Assert.True(spread[6].position.x > plain[6].position.x);
        }

        /// <summary>The text's mesh as its Graphic builds it: one quad per character, then the mesh effects.</summary>
        static List<UIVertex> Mesh(Text text, bool withEffects = true)
        {
            using var vh = new VertexHelper();
            IList<UIVertex> verts = text.cachedTextGenerator.verts;
            // Vertices are taken four at a time, one quad per character, and the loop stops before
            // an incomplete group.
            for (int i = 0; i + 3 < verts.Count; i += 4)
                vh.AddUIVertexQuad(new[] { verts[i], verts[i + 1], verts[i + 2], verts[i + 3] });
            if (withEffects)
                foreach (BaseMeshEffect effect in text.GetComponents<BaseMeshEffect>())
                    effect.ModifyMesh(vh);
            var stream = new List<UIVertex>();
            // GetUIVertexStream expands each quad into two triangles, six vertices in all.
            vh.GetUIVertexStream(stream);
            return stream;
        }

        static RectTransform Column(float width, float height)
        {
            RectTransform canvas = UI<Canvas>("Canvas", null).GetComponent<RectTransform>();
            VerticalLayoutGroup column = UI<VerticalLayoutGroup>("Column", canvas);
            // The group sets each child's height without stretching it, so children get their
            // preferred heights when there is room.
            column.childForceExpandHeight = false;
            column.childControlHeight = true;
            RectTransform rt = column.GetComponent<RectTransform>();
            rt.sizeDelta = new Vector2(width, height);
            return rt;
        }

        static float[] Heights(Transform column)
        {
            var heights = new float[column.childCount];
            for (int i = 0; i < heights.Length; i++)
                heights[i] = ((RectTransform)column.GetChild(i)).rect.height;
            return heights;
        }

        static T UI<T>(string name, Transform parent) where T : Component
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent, false);
            // Asking for RectTransform, which the object already has, returns that one instead of
            // adding a second.
            return go.GetComponent<T>() ?? go.AddComponent<T>();
        }

        static Sprite SpriteOf(int width, int height) =>
            Sprite.Create(new Texture2D(width, height), new Rect(0, 0, width, height), new Vector2(0.5f, 0.5f));
    }
}
