/*
 * Builds small readable textures and checks two image filter components that rebuild a result
 * sprite from a source sprite once AutoApply is set. Pictures draws white shapes on black and
 * reads a Canny result back as a grid of edge flags, where a black pixel counts as an edge. The
 * helpers Canny and Hsv create the component inactive, activate it, then set Source and AutoApply.
 * Canny also runs a frame, while Hsv leaves the frame to the test so the keep flags can be set
 * first.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>Readable textures drawn for the image tests.</summary>
    internal static class Pictures
    {
        /// <summary>A white disc on black, centred on pixel (cx, cy), on a size x size texture; the sprite covers rect.</summary>
        public static Sprite Disc(int size, float cx, float cy, float radius, Rect? rect = null) =>
            Draw(size, (x, y) => (x - cx) * (x - cx) + (y - cy) * (y - cy) <= radius * radius, rect);

        /// <summary>A size x size texture, white where inside(x, y) holds and black elsewhere; the sprite covers rect.</summary>
        public static Sprite Draw(int size, System.Func<int, int, bool> inside, Rect? rect = null)
        {
            // An RGBA32 texture without a mip chain has exactly size * size pixels, matching the
            // array filled below.
            var texture = new Texture2D(size, size, TextureFormat.RGBA32, false);
            var pixels = new Color32[size * size];
            // Pixels are stored row by row from the bottom, so index x + y * size is pixel (x, y);
            // with size 64, pixel (3, 2) is entry 131.
            for (int y = 0; y < size; y++)
                for (int x = 0; x < size; x++)
                    pixels[x + y * size] = inside(x, y) ? new Color32(255, 255, 255, 255) : new Color32(0, 0, 0, 255);
            texture.SetPixels32(pixels);
            // Apply commits the pixels just set to the texture before the sprite is made from it.
            texture.Apply();
            // The pivot argument is normalized, so (0.5, 0.5) centres it in rect; a 32x32 rect
            // gives the pixel pivot (16, 16) that the last test checks.
            return Sprite.Create(texture, rect ?? new Rect(0, 0, size, size), new Vector2(0.5f, 0.5f), 100f);
        }

        /// <summary>A one-row sprite of the given colours.</summary>
        public static Sprite Row(params Color32[] colors)
        {
            var texture = new Texture2D(colors.Length, 1, TextureFormat.RGBA32, false);
            texture.SetPixels32(colors);
            texture.Apply();
            return Sprite.Create(texture, new Rect(0, 0, colors.Length, 1), new Vector2(0.5f, 0.5f), 100f);
        }

        /// <summary>The edge pixels (drawn black) of a Canny result sprite.</summary>
        public static bool[,] Edges(Sprite result)
        {
            Texture2D texture = result.texture;
            Color32[] pixels = texture.GetPixels32();
            var edges = new bool[texture.width, texture.height];
            for (int y = 0; y < texture.height; y++)
                for (int x = 0; x < texture.width; x++)
                    edges[x, y] = pixels[x + y * texture.width].r == 0;
            return edges;
        }
    }

    public class ImageFilterTests : EngineTest
    {
        private static CannyFilterApplier Canny(Sprite source)
        {
            CannyFilterApplier canny = Build<CannyFilterApplier>("Canny");
            canny.gameObject.SetActive(true);
            canny.Source = source;
            canny.AutoApply = true;
            EngineHost.RunFrame();
            return canny;
        }

        private static HSVFilterApplier Hsv(Sprite source)
        {
            HSVFilterApplier hsv = Build<HSVFilterApplier>("HSV");
            hsv.gameObject.SetActive(true);
            hsv.Source = source;
            hsv.AutoApply = true;
            return hsv;
        }

        [Fact]
        public void TheCannyFilterFindsTheEdgesOfADiscOnItsRim()
        {
            CannyFilterApplier canny = Build<CannyFilterApplier>("Canny");
            Vector2 median = default;
            // The listener keeps the latest median the filter reports, and the asserts expect it
            // near (0.5, 0.5) for a centred disc.
            canny.onResultMedianChanged.AddListener(m => median = m);
            canny.gameObject.SetActive(true);
            canny.Source = Pictures.Disc(64, 32, 32, 20);
            canny.AutoApply = true;
            EngineHost.RunFrame();

            bool[,] edges = Pictures.Edges(canny.Result);
            int count = 0;
            for (int x = 0; x < 64; x++)
                for (int y = 0; y < 64; y++)
                    if (edges[x, y])
                    {
                        count++;
                        // Every edge pixel must lie within 1.5 pixels of the radius-20 rim, that
                        // is, 18.5 to 21.5 from the centre (32, 32).
                        Assert.InRange(Vector2.Distance(new Vector2(x, y), new Vector2(32, 32)), 18.5f, 21.5f);
                    }
            // More than 100 rules out a nearly empty result; a rim of radius 20 is about 2π·20 ≈
            // 126 pixels around.
            Assert.True(count > 100, count + " edge pixels");
            // The precision argument rounds both values to one decimal, so any median from 0.45 up
            // to 0.55 passes.
            Assert.Equal(0.5f, median.x, 1);
            Assert.Equal(0.5f, median.y, 1);

            // An upper threshold above every gradient leaves no edge, rebuilt on the next frame.
            canny.UpperThreshold = 300;
            EngineHost.RunFrame();
            // The test expects the 300 it set to read back as 255.
            Assert.Equal(255, canny.UpperThreshold);
            Assert.DoesNotContain(true, Pictures.Edges(canny.Result).Cast<bool>());
        }

        [Fact]
        public void TheHsvFilterKeepsOnlyTheChosenComponents()
        {
            HSVFilterApplier hsv = Hsv(Pictures.Row(new Color32(64, 128, 64, 255), new Color32(128, 64, 64, 255)));
            hsv.KeepHue = true;
            EngineHost.RunFrame();
            // With only hue kept, each colour becomes its fully saturated hue: (64,128,64) is
            // green and becomes (0,255,0), and (128,64,64) is red and becomes (255,0,0).
            Assert.Equal(new[] { new Color32(0, 255, 0, 255), new Color32(255, 0, 0, 255) }, hsv.Result.texture.GetPixels32());

            hsv.KeepHue = false;
            hsv.KeepValue = true;
            EngineHost.RunFrame();
            // With only value kept, both pixels have a brightest channel of 128, and the expected
            // result carries that value in red alone.
            Assert.Equal(new[] { new Color32(128, 0, 0, 255), new Color32(128, 0, 0, 255) }, hsv.Result.texture.GetPixels32());
        }

        [Fact]
        public void TurningAKeepFlagOffRebuildsTheHsvResult()
        {
            HSVFilterApplier hsv = Hsv(Pictures.Row(new Color32(64, 128, 64, 255)));
            hsv.KeepHue = true;
            EngineHost.RunFrame();

            hsv.KeepHue = false;
            EngineHost.RunFrame();
            // With every flag now off, the frame must still rebuild the result, and the expected
            // pixel is (255,0,0) rather than the green left by the hue pass.
            Assert.Equal(new[] { new Color32(255, 0, 0, 255) }, hsv.Result.texture.GetPixels32());
        }

        [Fact]
        public void TheEdgeOfADiscIsOneClosedRing()
        {
            bool[,] edges = Pictures.Edges(Canny(Pictures.Disc(64, 32, 32, 20)).Result);

            // Every row and column through the disc crosses its edge on both sides of the centre.
            for (int i = 14; i <= 50; i++)
            {
                bool left = false, right = false, below = false, above = false;
                for (int j = 0; j < 64; j++)
                {
                    // edges[j, i] walks row i and edges[i, j] walks column i, so one loop checks
                    // both directions; a pixel exactly at 32 counts for neither side.
                    if (edges[j, i]) { left |= j < 32; right |= j > 32; }
                    if (edges[i, j]) { below |= j < 32; above |= j > 32; }
                }
                Assert.True(left && right && below && above, "gap at " + i);
            }
        }

        [Fact]
        public void FiltersOfASpriteCutFromALargerTextureKeepItsSizeAndPivot()
        {
            // The sprite covers only the lower-left 32x32 quarter of the 64x64 texture, and the
            // disc sits inside it at (16, 16).
            Sprite quarter = Pictures.Disc(64, 16, 16, 10, new Rect(0, 0, 32, 32));

            Sprite edges = Canny(quarter).Result;
            HSVFilterApplier hsv = Hsv(quarter);
            EngineHost.RunFrame();

            foreach (Sprite result in new[] { edges, hsv.Result })
            {
                Assert.Equal(new Vector2(32, 32), new Vector2(result.texture.width, result.texture.height));
                // Sprite.pivot is in pixels, so the centre of the 32x32 rect is (16, 16), not (32,
                // 32) of the whole texture.
                Assert.Equal(new Vector2(16, 16), result.pivot);
            }
        }
    }
}
