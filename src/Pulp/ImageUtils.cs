/*
 * Turns sprite or texture pixels into per-channel byte grids, finds Canny edges on them, draws and
 * measures RoundShape2D geometry in pixel space, and pulls a RoundShape2D toward detected edges.
 * Grids are indexed [x, y] with y growing upward, the order GetPixels32 returns. Pixel data goes
 * from a texture through CreateImage into byte layers, then through an optional Gaussian blur, 3x3
 * gradients, non-maximum suppression and hysteresis into a bool edge map. The magnetize loop takes
 * an edge map and a gradient field like the ones DetectCannyEdges produces. Each pass rebuilds the
 * shape's contours, matches edge pixels to contour parts, collects per-node side forces, applies
 * them and then the shape constraints. Shape points map to pixels as originPixel + pixelsPerUnit *
 * point, and back by the inverse.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Pulp
{
    public static class ImageUtils
    {
        /// <summary>
        /// One channel of an image as a byte grid indexed [x, y]. When circularValueSpace is set,
        /// values wrap so 0 and 255 are neighbours, and DetectCannyEdges then skips the blur and
        /// takes wrapped differences.
        /// </summary>
        public class ImageLayer
        {
            public byte[,] values;
            public bool circularValueSpace;

            public ImageLayer() {}

            public ImageLayer(byte[,] values, bool circularValueSpace)
            {
                this.values = values;
                this.circularValueSpace = circularValueSpace;
            }
        }

        /// <summary>
        /// Runs the full single-layer detection and drops the gradient field it produces.
        /// </summary>
        public static bool[,] DetectCannyEdges(
            byte[,] image,
            bool circularValueSpace,
            float blurRadius,
            byte lowerThreshold,
            byte upperThreshold,
            bool wrap)
            => DetectCannyEdges(
                image,
                circularValueSpace,
                blurRadius,
                lowerThreshold,
                upperThreshold,
                wrap,
                out Vector2[,] gradients);

        /// <summary>
        /// Runs detection on each layer on its own and ORs the results, so a pixel is an edge if
        /// any layer finds one there. A null or empty sequence gives null. The first layer's size
        /// sets the result size, so later layers need at least that size. Each layer keeps its own
        /// circularValueSpace flag.
        /// </summary>
        public static bool[,] DetectCannyEdges(
            IEnumerable<ImageLayer> imageLayers,
            float blurRadius,
            byte lowerThreshold,
            byte upperThreshold,
            bool wrap)
        {
            if (imageLayers == null)
                return null;

            using (var e = imageLayers.GetEnumerator())
            {
                if (!e.MoveNext())
                    return null;

                ImageLayer layer = e.Current;
                byte[,] image = layer.values;

                // These bounds index the merged map and each later layer's edges.
                int width = image.GetLength(0);
                int height = image.GetLength(1);
                Vector2[,] gradients;

                bool[,] edges = DetectCannyEdges
                (
                    image,
                    layer.circularValueSpace,
                    blurRadius,
                    lowerThreshold,
                    upperThreshold,
                    wrap,
                    out gradients
                );

                // Later layers are merged in place into the first layer's edge map.
                while (e.MoveNext())
                {
                    layer = e.Current;

                    image = layer.values;

                    bool[,] otherEdges = DetectCannyEdges
                    (
                        image,
                        layer.circularValueSpace,
                        blurRadius,
                        lowerThreshold,
                        upperThreshold,
                        wrap,
                        out gradients
                    );

                    for (int x1 = width - 1; x1 >= 0; x1--)
                    {
                        for (int y1 = height - 1; y1 >= 0; y1--)
                        {
                            edges[x1, y1] |= otherEdges[x1, y1];
                        }
                    }
                }

                return edges;
            }
        }

        /// <summary>
        /// Canny pipeline: an optional Gaussian blur, 3x3 gradients, non-maximum suppression along
        /// the gradient direction, then double-threshold hysteresis. gradients receives the
        /// per-pixel gradient of the image after any blur. With wrap set, neighbours past a border
        /// come from the opposite side; otherwise the border pixel is repeated.
        /// </summary>
        public static bool[,] DetectCannyEdges(
            byte[,] image,
            bool circularValueSpace,
            float blurRadius,
            byte lowerThreshold,
            byte upperThreshold,
            bool wrap,
            out Vector2[,] gradients)
        {
            // Blur is skipped for circular layers because averaging across the seam breaks hue:
            // 250 and 4 average to 127 rather than to a value near the seam. It is also skipped
            // for a radius of zero or less, which would make GenerateGaussianKernel return null.
            if ((blurRadius > 0f) && !circularValueSpace)
                image = ApplyFilter(image, GenerateGaussianKernel(blurRadius), wrap);

            int width = image.GetLength(0);
            int height = image.GetLength(1);

            // Circular layers take wrapped differences, so a step from 250 to 4 counts as +10
            // rather than -246.
            gradients = circularValueSpace ? GetGradientsInCircularValueSpace(image, wrap) : GetGradients(image, wrap);

            // Magnitudes are stored once so the neighbour comparisons below don't recompute them.
            float[,] magnitudes = new float[width, height];
            // Holds the rounded magnitude, capped to 0..255, where the pixel is a local maximum,
            // and 0 elsewhere.
            int[,] suppressed = new int[width, height];

            for (int x = width - 1; x >= 0; x--)
            {
                for (int y = height - 1; y >= 0; y--)
                {
                    magnitudes[x, y] = gradients[x, y].magnitude;
                }
            }

            // Wrap or Clamp maps x-1, x+1, y-1 and y+1 at the borders, keeping every neighbour
            // lookup inside the arrays.
            Func<int, int, int> wrapper = wrap ? (Func<int, int, int>)Wrap : (Func<int, int, int>)Clamp;

            for (int x = width - 1; x >= 0; x--)
            {
                for (int y = height - 1; y >= 0; y--)
                {
                    var gradient = gradients[x, y];

                    // Consider the pixel on the edge direction
                    var degrees = Mathf.Atan2(gradient.y, gradient.x) * Mathf.Rad2Deg;
                    // Adding 22.5 and folding into 0..180 turns rounding to the nearest 45° into
                    // plain range tests and puts opposite directions in the same bin. Example: a
                    // gradient at -90° gives -67.5, then +180 gives 112.5, the vertical bin; a
                    // gradient at 10° gives 32.5, the horizontal bin.
                    degrees = (degrees + 22.5f) % 180.0f;
                    if (degrees < 0) degrees += 180;

                    var m = magnitudes[x, y];

                    // Round the gradient direction to the nearest 45 degrees
                    // and check if the value is a local maxima
                    float a, b;
                    // Gradient near horizontal: compare with the left and right neighbours.
                    if (degrees <= 45.0)
                    {
                        a = magnitudes[wrapper(x - 1, width), y];
                        b = magnitudes[wrapper(x + 1, width), y];
                    }
                    else if (degrees <= 90.0)
                    {
                        // Gradient near 45°: compare along the diagonal where x and y rise
                        // together.
                        a = magnitudes[wrapper(x - 1, width), wrapper(y - 1, height)];
                        b = magnitudes[wrapper(x + 1, width), wrapper(y + 1, height)];
                    }
                    else if (degrees <= 135.0)
                    {
                        // Gradient near vertical: compare with the neighbours at y-1 and y+1.
                        a = magnitudes[x, wrapper(y - 1, height)];
                        b = magnitudes[x, wrapper(y + 1, height)];
                    }
                    else
                    {
                        // Gradient near 135°: compare along the other diagonal.
                        a = magnitudes[wrapper(x - 1, width), wrapper(y + 1, height)];
                        b = magnitudes[wrapper(x + 1, width), wrapper(y - 1, height)];
                    }

                    int suppressedValue;

                    // Ties are kept, so a plateau of equal magnitudes stays as a thick line. Each
                    // gradient component is at most 255, so a diagonal step can reach a magnitude
                    // of about 360 before the 255 cap.
                    if (m < a || m < b)
                        suppressedValue = 0;
                    else
                        suppressedValue = (byte)Mathf.Clamp(Mathf.RoundToInt(m), 0, 255);

                    suppressed[x, y] = suppressedValue;
                }
            }

            // edges is the final map; edgesCandidates marks weak pixels, between the two
            // thresholds, that are not yet linked to a strong one.
            var edges = new bool[width, height];
            var edgesCandidates = new bool[width, height];

            // Work list of confirmed edge pixels whose neighbours still need checking.
            var queue = new LinkedQueue<vec2i>();

            // Conect edges with hysteresis
            for (int x = width - 1; x >= 0; x--)
            {
                for (int y = height - 1; y >= 0; y--)
                {
                    int suppressedValue = suppressed[x, y];

                    // Example with lower 20 and upper 60: a value of 75 is seeded as an edge, 40
                    // becomes a candidate and 10 is dropped.
                    if (suppressedValue >= upperThreshold)
                    {
                        // Definitely an edge.
                        edges[x, y] = true;
                        edgesCandidates[x, y] = false;
                        queue.Enqueue(new vec2i(x, y));
                    }
                    else
                    {
                        edges[x, y] = false;

                        if (suppressedValue >= lowerThreshold)
                            edgesCandidates[x, y] = true;
                        else
                            edgesCandidates[x, y] = false;
                    }
                }
            }

            vec2i xy;

            // Select weak edges connected to strong edges
            while (queue.Dequeue(out xy))
            {
                // Each dequeued edge promotes its neighbours that are still candidates. Clearing
                // the flag before enqueuing puts each pixel in the queue at most once, so the loop
                // ends. Candidates that no chain of neighbours joins to a strong pixel stay false.
                for (int sx = -1; sx <= 1; sx++)
                {
                    for (int sy = -1; sy <= 1; sy++)
                    {
                        // With clamping, an offset past the border lands back on a border pixel,
                        // which is then checked again.
                        int 
                        c = wrapper(xy.x + sx, width),
                        d = wrapper(xy.y + sy, height);

                        if (edgesCandidates[c, d])
                        {
                            edges[c, d] = true;
                            edgesCandidates[c, d] = false;
                            queue.Enqueue(new vec2i(c, d));

                        }
                    }
                }
            }

            return edges;
        }

        /// <summary>
        /// Reads the sprite's texture area once, splits it into the requested channels and ORs
        /// their edges. The texture must be readable.
        /// </summary>
        public static bool[,] DetectCannyEdges(
            Sprite sprite,
            ColorLayer[] layers,
            float blurRadius,
            byte lowerThreshold,
            byte upperThreshold,
            bool wrap)
        {
            var layerValues = GetImageLayers(sprite, layers);
            return DetectCannyEdges(layerValues, blurRadius, lowerThreshold, upperThreshold, wrap);
        }

        #region IMAGE LAYER METHODS

        public static byte ToRed(Color32 color) => color.r;

        public static byte ToGreen(Color32 color) => color.g;

        public static byte ToBlue(Color32 color) => color.b;

        public static byte ToAlpha(Color32 color) => color.a;

        /// <summary>
        /// Hue, saturation and value come from RGBToHSV in 0..1 and are scaled to 0..255, so hue
        /// 0.25 becomes 64. Hue wraps around, so 0 and 255 are both nearly the same red.
        /// </summary>
        public static byte ToHue(Color32 color)
        {
            Color.RGBToHSV(color, out float h, out float s, out float v);
            return (byte)Mathf.RoundToInt(255 * h);
        }

        public static byte ToSaturation(Color32 color)
        {
            Color.RGBToHSV(color, out float h, out float s, out float v);
            return (byte)Mathf.RoundToInt(255 * s);
        }

        public static byte ToValue(Color32 color)
        {
            Color.RGBToHSV(color, out float h, out float s, out float v);
            return (byte)Mathf.RoundToInt(255 * v);
        }

        /// <summary>
        /// Truncated integer mean of the three channels, so (10 + 11 + 13) / 3 = 11. Alpha is
        /// ignored.
        /// </summary>
        public static byte ToBrightness(Color32 color) => (byte)((color.r + color.g + color.b) / 3);

        /// <summary>
        /// Luma with the Rec. 601 weights. The weights sum to 1, so the result stays within 0..255.
        /// </summary>
        public static byte ToLuminance(Color32 color) => (byte)Mathf.RoundToInt(0.299f * color.r + 0.587f * color.g + 0.114f * color.b);

        #endregion IMAGE LAYER METHODS

        #region IMAGE LAYER BASICS

        /// <summary>
        /// Maps a channel to its converter. Any value not listed gives null, and a caller that
        /// invokes it then throws NullReferenceException.
        /// </summary>
        public static Func<Color32, byte> GetColor32LayerMethod(ColorLayer layer)
        {
            switch (layer)
            {
                case ColorLayer.Red: return ToRed;
                case ColorLayer.Green: return ToGreen;
                case ColorLayer.Blue: return ToBlue;
                case ColorLayer.Alpha: return ToAlpha;
                case ColorLayer.Hue: return ToHue;
                case ColorLayer.Saturation: return ToSaturation;
                case ColorLayer.Value: return ToValue;
                case ColorLayer.Brightness: return ToBrightness;
                case ColorLayer.Luminance: return ToLuminance;
                default: return null;
            }
        }

        /// <summary>
        /// Only hue is circular. The flag decides whether a layer skips the blur and takes wrapped
        /// differences.
        /// </summary>
        public static bool IsCircularValuesSpaceLayer(ColorLayer layer)
        {
            switch (layer)
            {
                case ColorLayer.Hue: return true;
                default: return false;
            }
        }

        public static byte Get(Color32 color, ColorLayer layer) => GetColor32LayerMethod(layer)(color);

        /// <summary>
        /// Copies the sprite's texture region into a colour grid, then converts every pixel.
        /// </summary>
        public static byte[,] GetImageLayer(Sprite sprite, ColorLayer layer)
        {
            var image = CreateImage(sprite);
            return CreateImage(image, GetColor32LayerMethod(layer));
        }

        /// <summary>
        /// Reads the texture once and derives each requested channel from that grid. The list
        /// follows the order of layers, and a channel listed twice gives two equal layers.
        /// </summary>
        public static List<ImageLayer> GetImageLayers(Sprite sprite, ColorLayer[] layers)
        {
            int count = layers.Length;
            var list = new List<ImageLayer>(count);

            var image = CreateImage(sprite);

            for (int i = 0; i < count; i++)
            {
                ColorLayer layer = layers[i];
                byte[,] values = CreateImage(image, GetColor32LayerMethod(layer));
                bool circularValueSpace = IsCircularValuesSpaceLayer(layers[i]);
                list.Add(new ImageLayer(values, circularValueSpace));
            }

            return list;
        }

        #endregion IMAGE LAYER BASICS

        #region IMAGE UTILS

        public static T[,] CreateImage<T>(int width, int height, T fillValue)
        {
            var image = new T[width, height];
            for (int x = width - 1; x >= 0; x--)
            {
                for (int y = height - 1; y >= 0; y--)
                {
                    image[x, y] = fillValue;
                }
            }
            return image;
        }

        /// <summary>
        /// The callback receives each cell's x and y; cells are visited from the highest indices
        /// down.
        /// </summary>
        public static T[,] CreateImage<T>(int width, int height, Func<int,int,T> getPixelValue)
        {
            var image = new T[width, height];
            for (int x = width - 1; x >= 0; x--)
            {
                for (int y = height - 1; y >= 0; y--)
                {
                    image[x, y] = getPixelValue(x, y);
                }
            }
            return image;
        }

        /// <summary>
        /// Uses textureRect, the sprite's area in pixels within its texture.
        /// </summary>
        public static Color32[,] CreateImage(Sprite sprite) => CreateImage(sprite.texture, sprite.textureRect);

        /// <summary>
        /// The sprite's pivot as a fraction of its size, as Sprite.Create takes it (Sprite.pivot is in pixels).
        /// </summary>
        public static Vector2 GetNormalizedPivot(Sprite sprite) => new Vector2(sprite.pivot.x / sprite.rect.width, sprite.pivot.y / sprite.rect.height);

        /// <summary>
        /// Identity conversion, giving a plain copy of the region's pixels.
        /// </summary>
        public static Color32[,] CreateImage(Texture2D texture, Rect pixelsRect)
            => CreateImage(texture, pixelsRect, color => color);

        /// <summary>
        /// The rect is rounded to pixels and clamped into the texture; xMax and yMax are exclusive,
        /// so a 32-pixel-wide rect at 0 gives 32 columns. The texture must be readable for
        /// GetPixels32.
        /// </summary>
        public static T[,] CreateImage<T>(Texture2D texture, Rect pixelsRect, Func<Color32, T> colorToValue)
        {
            int 
            originX = Mathf.RoundToInt(pixelsRect.xMin),
            otherX = Mathf.RoundToInt(pixelsRect.xMax),
            originY = Mathf.RoundToInt(pixelsRect.yMin),
            otherY = Mathf.RoundToInt(pixelsRect.yMax);

            int
            wid = texture.width,
            hei = texture.height;

            // Clamping keeps the start inside the texture and the exclusive end at most the
            // texture size. A rect that runs past the right edge only loses its outer columns.
            originX = Mathf.Clamp(originX, 0, wid - 1);
            otherX = Mathf.Clamp(otherX, 0, wid);
            originY = Mathf.Clamp(originY, 0, hei - 1);
            otherY = Mathf.Clamp(otherY, 0, hei);

            int
            width = otherX - originX,
            height = otherY - originY;

            var image = new T[width, height];

            // GetPixels32 returns the whole texture row by row with the bottom row first, so (x,
            // y) is at x + y * width. Example: a region at (4, 2) in a 16-wide texture puts
            // pixels[4 + 2 * 16] = pixels[36] at image[0, 0].
            Color32[] pixels = texture.GetPixels32();

            for (int x = width - 1; x >= 0; x--)
            {
                for (int y = height - 1; y >= 0; y--)
                {
                    image[x, y] = colorToValue(pixels[x + originX + (y + originY) * wid]);
                }
            }

            return image;
        }

        /// <summary>
        /// A null source gives null; otherwise the result has the source's size and holds one
        /// converted value per cell.
        /// </summary>
        public static T2[,] CreateImage<T1, T2>(T1[,] source, Func<T1, T2> getPixelValue)
        {
            if (source == null)
                return null;

            int 
            width = source.GetLength(0),
            height = source.GetLength(1);

            var image = new T2[width, height];

            for (int x = width - 1; x >= 0; x--)
            {
                for (int y = height - 1; y >= 0; y--)
                {
                    image[x, y] = getPixelValue(source[x, y]);
                }
            }
            return image;
        }

        /// <summary>
        /// Lays the grid out as x + y * width, the same bottom-up row order GetPixels32 and
        /// SetPixels32 use. A grid read with CreateImage therefore writes back without flipping.
        /// </summary>
        public static Color32[] ToColorArray<T>(T[,] image, Func<T, Color32> toColor)
        {
            int
            width = image.GetLength(0),
            height = image.GetLength(1);

            var values = new Color32[width*height];

            for (int x = width - 1; x >= 0; x--)
            {
                for (int y = height - 1; y >= 0; y--)
                {
                    values[x + y * width] = toColor(image[x, y]);
                }
            }

            return values;
        }

        /// <summary>
        /// Each byte becomes an opaque grey with equal red, green and blue.
        /// </summary>
        public static Color32[] GrayScaleToColorArray(byte[,] grayScale)
            => ToColorArray(grayScale, value => new Color32(value, value, value, byte.MaxValue));

        /// <summary>
        /// The texture takes the grid's size. Apply uploads the pixels and rebuilds the mipmaps.
        /// With keepReadable false Unity drops the CPU copy, and GetPixels32, and so CreateImage,
        /// can no longer read the texture.
        /// </summary>
        public static Texture2D CreateTexture(byte[,] grayScale, TextureFormat format, bool mipmap, bool linear, bool keepReadable = true)
        {
            int
            width = grayScale.GetLength(0),
            height = grayScale.GetLength(1);

            var texture = new Texture2D(width, height, format, mipmap, linear);
            texture.SetPixels32(GrayScaleToColorArray(grayScale));
            texture.Apply(updateMipmaps: true, makeNoLongerReadable: !keepReadable);
            return texture;
        }

        /// <summary>
        /// Same as the greyscale version, with a caller-supplied colour mapping and defaults of
        /// ARGB32, mipmaps and linear colour.
        /// </summary>
        public static Texture2D CreateTexture<T>(
            T[,] image,
            Func<T, Color32> toColor,
            TextureFormat format = TextureFormat.ARGB32,
            bool mipmap = true,
            bool linear = true,
            bool keepReadable = true)
        {
            int
            width = image.GetLength(0),
            height = image.GetLength(1);

            var texture = new Texture2D(width, height, format, mipmap, linear);
            texture.SetPixels32(ToColorArray(image, toColor));
            texture.Apply(updateMipmaps: true, makeNoLongerReadable: !keepReadable);
            return texture;
        }

        #endregion IMAGE UTILS

        #region DRAW METHODS

        /// <summary>
        /// Endpoints are rounded to the nearest pixel before rasterizing, so the segment must
        /// already be in pixel coordinates.
        /// </summary>
        public static void DrawSegment<T>(T[,] image, Segment2D segment, T value)
        {
            DrawLine(
                image,
                value,
                Mathf.RoundToInt(segment.start.x),
                Mathf.RoundToInt(segment.start.y),
                Mathf.RoundToInt(segment.end.x),
                Mathf.RoundToInt(segment.end.y));
        }

        /// <summary>
        /// Draws the arc as short lines between points on its circle. The angle step is
        /// (π/2)/radius, so neighbouring points lie about 1.57 pixels apart along the arc at any
        /// radius; radius 10 gives steps of about 0.157 rad. A radius of zero or less draws
        /// nothing.
        /// </summary>
        public static void DrawArc<T>(T[,] image, Arc2D arc, T value)
        {
            if (arc.circle.radius <= 0f)
                return;

            float deltaRad = Mathf.PI * 0.5f / arc.circle.radius;

            float
            start = arc.StartAngleRad,
            end = arc.EndAngleRad;

            // The arc runs with rising angle. An end below the start means it crosses angle 0, so
            // a full turn is added: start 5.5 rad with end 0.5 rad becomes end 6.78 rad.
            if (end < start)
                end += Mathf.PI * 2f;

            Vector2 vec = arc.circle.GetPointAtAngle(start);

            var ori = new vec2<int>(Mathf.RoundToInt(vec.x), Mathf.RoundToInt(vec.y));
            vec2<int> dest;

            for (float i = start + deltaRad; i < end; i += deltaRad)
            {
                vec = arc.circle.GetPointAtAngle(i);

                dest = new vec2<int>(Mathf.RoundToInt(vec.x), Mathf.RoundToInt(vec.y));

                DrawLine(image, value, ori.x, ori.y, dest.x, dest.y);

                ori = dest;
            }

            // The last piece goes to the exact end angle, which the stepped loop stops short of.
            vec = arc.circle.GetPointAtAngle(end);

            dest = new vec2<int>(Mathf.RoundToInt(vec.x), Mathf.RoundToInt(vec.y));

            DrawLine(image, value, ori.x, ori.y, dest.x, dest.y);
        }

        /// <summary>
        /// Pixels outside the image are skipped one by one, so a line may start or end off-image
        /// and only its visible part is written.
        /// </summary>
        private static void DrawLine<T>(T[,] image, T value, int x1, int y1, int x2, int y2)
        {
            var iter = new LineIterator(x1, y1, x2, y2);

            int
            width = image.GetLength(0),
            height = image.GetLength(1);

            while (iter.HasNext())
            {
                vec2<int> xy = iter.Next();

                if ((xy.x >= 0) && (xy.y >= 0) && (xy.x < width) && (xy.y < height))
                    image[xy.x, xy.y] = value;
            }
        }

        /// <summary>
        /// Draws a straight segment between the centres of the two nodes of each link, mapped as
        /// originPixel + pixelsPerUnit * center. Links whose nodes can't be found are skipped.
        /// </summary>
        public static void DrawRoundShapeLinks<T>(
            T[,] image,
            RoundShape2D shape,
            Vector2 originPixel,
            float pixelsPerUnit,
            T value)
        {
            var links = shape.Links;
            for (int i = links.Count - 1; i >= 0; i--)
            {
                RoundShape2D.Link link = links[i];
                if (!shape.TryFindLinkNodes(link, out RoundShape2D.Node n1, out RoundShape2D.Node n2))
                    continue;

                var segment = new Segment2D(originPixel + pixelsPerUnit * n1.center, originPixel + pixelsPerUnit * n2.center);

                DrawSegment(image, segment, value);
            }
        }

        /// <summary>
        /// Builds the shape's current contours and draws them.
        /// </summary>
        public static void DrawRoundShapeContours<T>(
            T[,] image,
            RoundShape2D shape,
            Vector2 originPixel,
            float pixelsPerUnit,
            T value)
        {
            RoundShape2D.Contours contours = shape.GenerateContours();
            DrawRoundShapeContours(image, contours, originPixel, pixelsPerUnit, value);
        }

        /// <summary>
        /// Draws both side contours of every link and every node arc, after mapping positions and
        /// radii from shape units to pixels.
        /// </summary>
        public static void DrawRoundShapeContours<T>(
            T[,] image,
            RoundShape2D.Contours contours,
            Vector2 originPixel,
            float pixelsPerUnit,
            T value)
        {
            foreach (RoundShape2D.LinkContours linkContours in contours.linksContours.Values)
            {
                DrawSegments(image, linkContours.rightContours, originPixel, pixelsPerUnit, value);
                DrawSegments(image, linkContours.leftContours, originPixel, pixelsPerUnit, value);
            }

            foreach (List<Arc2D> nodeContours in contours.nodesContours.Values)
            {
                for (int i = nodeContours.Count - 1; i >= 0; i--)
                {
                    Arc2D arc = nodeContours[i];

                    // The centre is moved and scaled but the radius is only scaled: a radius of
                    // 0.5 at 20 pixels per unit is drawn with radius 10.
                    arc.circle.center = originPixel + pixelsPerUnit * arc.circle.center;
                    arc.circle.radius = pixelsPerUnit * arc.circle.radius;

                    DrawArc(image, arc, value);
                }
            }
        }

        /// <summary>
        /// Maps each segment's endpoints from shape units to pixels, then draws it.
        /// </summary>
        private static void DrawSegments<T>(
            T[,] image,
            IList<Segment2D> segments,
            Vector2 originPixel,
            float pixelsPerUnit,
            T value)
        {
            for (int i = segments.Count - 1; i >= 0; i--)
            {
                Segment2D segment = segments[i];

                segment.start = originPixel + pixelsPerUnit * segment.start;
                segment.end = originPixel + pixelsPerUnit * segment.end;

                DrawSegment(image, segment, value);
            }
        }

        #endregion DRAW METHODS

        #region IMAGE FILTERS

        /// <summary>
        /// Convolves the image with the kernel centred on each pixel, shifted by half the kernel
        /// size (kernelWidth &gt;&gt; 1). Border samples come from Wrap or Clamp. The sum is
        /// rounded and clamped to 0..255, so a kernel whose weights don't sum to 1 brightens or
        /// darkens. The kernel isn't flipped, which changes nothing for symmetric kernels such as
        /// the Gaussian.
        /// </summary>
        public static byte[,] ApplyFilter(byte[,] image, float[,] kernel, bool wrap)
        {
            int
            width = image.GetLength(0),
            height = image.GetLength(1);

            var filteredImage = new byte[width, height];
            int
            kernelWidth = kernel.GetLength(0),
            kernelHeight = kernel.GetLength(1);
            int
            kernelWidthHalf = kernelWidth >> 1,
            kernelHeightHalf = kernelHeight >> 1;

            Func<int, int, int> wrapper = wrap ? (Func<int, int, int>)Wrap : (Func<int, int, int>)Clamp;

            for (int x = width - 1; x >= 0; x--)
            {
                for (int y = height - 1; y >= 0; y--)
                {
                    float pixelValue = 0f;

                    for (int i = kernelWidth - 1; i >= 0; i--)
                    {
                        for (int j = kernelHeight - 1; j >= 0; j--)
                        {
                            pixelValue += (kernel[i, j] * image[wrapper(x + i - kernelWidthHalf, width), wrapper(y + j - kernelHeightHalf, height)]);
                        }
                    }

                    filteredImage[x, y] = (byte)Mathf.Clamp(Mathf.RoundToInt(pixelValue), 0, 255);
                }
            }

            return filteredImage;
        }

        /// <summary>
        /// Repeats the border pixel for out-of-range indices: -1 becomes 0, and size becomes size -
        /// 1.
        /// </summary>
        public static int Clamp(int index, int size)
        {
            if (index < 0) return 0;
            else if (index >= size) return size - 1;
            else return index;
        }

        /// <summary>
        /// Wraps to the opposite side: -1 becomes size - 1, and size becomes 0. C#'s % keeps the
        /// sign of the dividend, which is why negatives need their own branch.
        /// </summary>
        public static int Wrap(int index, int size)
        {
            if (index < 0) return size + index % size;
            else return index % size;
        }

        /// <summary>
        /// The kernel size is ceil(2 * radius) and sigma is half the radius. Example: radius 1.5
        /// gives size 3 and sigma 0.75. Radius 0.3 gives size 1, a single weight of 1 that leaves
        /// the image unchanged. A radius of 0 or less gives null.
        /// </summary>
        public static float[,] GenerateGaussianKernel(float radius)
        {
            return GenerateGaussianKernel(Mathf.CeilToInt(2 * radius), 0.5f*radius);
        }

        /// <summary>
        /// A size of 0 or less gives null. An even size is raised to the next odd one so the kernel
        /// has a centre cell, so 4 becomes 5.
        /// </summary>
        public static float[,] GenerateGaussianKernel(int kernelSize, float sigma)
        {
            if (kernelSize <= 0)
                return null;

            float
            s = sigma * sigma,
            pi = Mathf.PI;

            int kernelRadiusI = kernelSize >> 1;
            kernelSize = (kernelRadiusI << 1) + 1;

            var kernel = new float[kernelSize, kernelSize];

            // The constant factor cancels in the normalization below, which scales the weights to
            // sum to 1 so the blur keeps overall brightness.
            float ss = 2f * s;
            float kernelConstant = 1f / (pi * ss);
            float kernelConstantInv = 1f / kernelConstant;
            float ssInv = 1f / ss;

            float sum = 0f;

            for (int x = -kernelRadiusI; x <= kernelRadiusI; x++)
            {
                for (int y = -kernelRadiusI; y <= kernelRadiusI; y++)
                {
                    float value = kernelConstantInv * Mathf.Exp(-(x * x + y * y) * ssInv);
                    kernel[kernelRadiusI + x, kernelRadiusI + y] = value;
                    sum += value;
                }
            }

            float sumInv = 1f / sum;

            for (int x = 0; x < kernelSize; x++)
            {
                for (int y = 0; y < kernelSize; y++)
                {
                    kernel[x, y] *= sumInv;
                }
            }

            return kernel;
        }

        /// <summary>
        /// Prewitt-style gradient: x is the right column minus the left column, y is the y+1 row
        /// minus the y-1 row, each summed over three pixels and divided by 3. The centre pixel is
        /// not used. Example: a step from 0 on the left to 90 on the right gives (90, 0).
        /// </summary>
        public static Vector2[,] GetGradients(byte[,] image, bool wrap)
        {
            int
            width = image.GetLength(0),
            height = image.GetLength(1);

            var gradients = new Vector2[width, height];

            Func<int, int, int> wrapper = wrap ? (Func<int, int, int>)Wrap : (Func<int, int, int>)Clamp;

            for (int x = width - 1; x >= 0; x--)
            {
                int xL = wrapper(x - 1, width);
                int xR = wrapper(x + 1, width);

                for (int y = height - 1; y >= 0; y--)
                {
                    int yT = wrapper(y - 1, height);
                    int yB = wrapper(y + 1, height);

                    int a1 = image[xL, yT], a2 = image[xL, y], a3 = image[xL, yB];
                    int b1 = image[x, yT],                     b3 = image[x, yB];
                    int c1 = image[xR, yT], c2 = image[xR, y], c3 = image[xR, yB];

                    int gradientX = (c1 + c2 + c3) - (a1 + a2 + a3);
                    int gradientY = (a3 + b3 + c3) - (a1 + b1 + c1);

                    gradients[x, y] = (1f/3f) * new Vector2(gradientX, gradientY);
                }
            }

            return gradients;
        }

        /// <summary>
        /// Same stencil as GetGradients, but each opposing pair difference is wrapped before
        /// summing, so a hue step across the 255/0 seam counts as short.
        /// </summary>
        public static Vector2[,] GetGradientsInCircularValueSpace(byte[,] image, bool wrap)
        {
            int
            width = image.GetLength(0),
            height = image.GetLength(1);

            var gradients = new Vector2[width, height];

            Func<int, int, int> wrapper = wrap ? (Func<int, int, int>)Wrap : (Func<int, int, int>)Clamp;

            for (int x = width - 1; x >= 0; x--)
            {
                int xL = wrapper(x - 1, width);
                int xR = wrapper(x + 1, width);

                for (int y = height - 1; y >= 0; y--)
                {
                    int yT = wrapper(y - 1, height);
                    int yB = wrapper(y + 1, height);

                    int a1 = image[xL, yT], a2 = image[xL, y], a3 = image[xL, yB];
                    int b1 = image[x, yT],                     b3 = image[x, yB];
                    int c1 = image[xR, yT], c2 = image[xR, y], c3 = image[xR, yB];

                    int gradientX =
                        AdjustCircularValueSpaceDelta(c1 - a1) +
                        AdjustCircularValueSpaceDelta(c2 - a2) +
                        AdjustCircularValueSpaceDelta(c3 - a3);

                    int gradientY =
                        AdjustCircularValueSpaceDelta(a3 - a1) +
                        AdjustCircularValueSpaceDelta(b3 - b1) +
                        AdjustCircularValueSpaceDelta(c3 - c1);

                    gradients[x, y] = (1f/3f) * new Vector2(gradientX, gradientY);
                }
            }

            return gradients;
        }

        /// <summary>
        /// Brings the difference of two 0..255 values into -128..128: 5 - 250 = -245 becomes 11,
        /// and 250 - 5 = 245 becomes -11. A difference of exactly ±128 stays as it is.
        /// </summary>
        private static int AdjustCircularValueSpaceDelta(int delta)
        {
            if (delta < -128)
                delta += 256;
            else if (delta > 128)
                delta -= 256;
            return delta;
        }

        /// <summary>
        /// Whole-texture form, with a rect that covers every pixel.
        /// </summary>
        public static byte[,] ToGrayScale(Texture2D texture, Func<Color32, byte> getPixelValue)
            => ToGrayScale(texture, new Rect(0, 0, texture.width, texture.height), getPixelValue);

        public static byte[,] ToGrayScale(Texture2D texture, Rect pixelsRect, Func<Color32, byte> getPixelValue)
            => CreateImage(texture, pixelsRect, getPixelValue);

        /// <summary>
        /// Multiplies two 0..255 values as fractions of 256: 128 * 200 &gt;&gt; 8 = 100. Full alpha
        /// still darkens a little, since 255 * 200 &gt;&gt; 8 = 199.
        /// </summary>
        public static byte Scale(byte v1, byte v2) => (byte)((v1 * v2) >> 8);

        public static byte[,] ToLuminance(Texture2D texture) => ToGrayScale(texture, ToLuminance);

        /// <summary>
        /// Luminance scaled by alpha, so transparent pixels read as dark.
        /// </summary>
        public static byte[,] ToLuminanceScaledByAlpha(Texture2D texture)
            => ToGrayScale(texture, c => Scale(c.a, ToLuminance(c)));

        public static byte[,] ToBrightness(Texture2D texture) => ToGrayScale(texture, ToBrightness);

        public static byte[,] ToBrightnessScaledByAlpha(Texture2D texture)
            => ToGrayScale(texture, c => Scale(c.a, ToBrightness(c)));

        public static byte[,] ToRed(Texture2D texture) => ToGrayScale(texture, c => c.r);

        public static byte[,] ToGreen(Texture2D texture) => ToGrayScale(texture, c => c.g);

        public static byte[,] ToBlue(Texture2D texture) => ToGrayScale(texture, c => c.b);

        public static byte[,] ToAlpha(Texture2D texture) => ToGrayScale(texture, c => c.a);

        /// <summary>
        /// An unknown layer gives a null converter, which throws as soon as CreateImage invokes it.
        /// </summary>
        public static byte[,] ToLayer(Texture2D texture, ColorLayer layer) => ToGrayScale(texture, GetColor32LayerMethod(layer));

        public static byte[,] ToLuminance(Texture2D texture, Rect pixelsRect) => ToGrayScale(texture, pixelsRect, ToLuminance);

        public static byte[,] ToLuminanceScaledByAlpha(Texture2D texture, Rect pixelsRect)
            => ToGrayScale(texture, pixelsRect, c => Scale(c.a, ToLuminance(c)));

        public static byte[,] ToBrightness(Texture2D texture, Rect pixelsRect) => ToGrayScale(texture, pixelsRect, ToBrightness);

        public static byte[,] ToBrightnessScaledByAlpha(Texture2D texture, Rect pixelsRect)
            => ToGrayScale(texture, pixelsRect, c => Scale(c.a, ToBrightness(c)));

        public static byte[,] ToRed(Texture2D texture, Rect pixelsRect) => ToGrayScale(texture, pixelsRect, c => c.r);

        public static byte[,] ToGreen(Texture2D texture, Rect pixelsRect) => ToGrayScale(texture, pixelsRect, c => c.g);

        public static byte[,] ToBlue(Texture2D texture, Rect pixelsRect) => ToGrayScale(texture, pixelsRect, c => c.b);

        public static byte[,] ToAlpha(Texture2D texture, Rect pixelsRect) => ToGrayScale(texture, pixelsRect, c => c.a);

        public static byte[,] ToLayer(Texture2D texture, Rect pixelsRect, ColorLayer layer)
            => ToGrayScale(texture, pixelsRect, GetColor32LayerMethod(layer));

        #endregion IMAGE AND TEXTURE FILTERS

        #region MEASURE BETWEEN BORDERS

        /// <summary>
        /// For each line, walks the pixels from its first endpoint to its second and measures, in
        /// shape units, from the first pixel isBorder accepts to the last one. A line gets no entry
        /// if its endpoints can't be resolved, if it crosses no border pixel, or if its first and
        /// last border pixel are the same. A null Lines list gives an empty result.
        /// </summary>
        public static Dictionary<RoundShapeLocalLines.Line, float> MeasureBordersDistanceOnRoundShapeLocalLines<T>(
            T[,] image,
            RoundShape2D shape,
            RoundShapeLocalLines localLines,
            Func<T, bool> isBorder,
            Vector2 originPixel,
            float pixelsPerUnit)
        {
            List<RoundShapeLocalLines.Line> lines = localLines.Lines;
            int linesCount = lines?.Count ?? 0;

            var results = new Dictionary<RoundShapeLocalLines.Line, float>(linesCount);

            int
            width = image.GetLength(0),
            height = image.GetLength(1);

            float unitsPerPixel = 1f / pixelsPerUnit;

            for (int i = linesCount - 1; i >= 0; i--)
            {
                RoundShapeLocalLines.Line line = lines[i];

                if (!line.TryGetPointPositions(shape, out Vector2 point1, out Vector2 point2))
                    continue;

                // Obtain points in pixels

                var p1 = (vec2i)(originPixel + pixelsPerUnit * point1);
                var p2 = (vec2i)(originPixel + pixelsPerUnit * point2);

                // Travel from point 1 to 2

                bool first = false;
                vec2i ori = new vec2i(), dest = new vec2i();

                var iter = new LineIterator(p1.x, p1.y, p2.x, p2.y);

                while (iter.HasNext())
                {
                    vec2<int> xy = iter.Next();

                    int
                    x = xy.x,
                    y = xy.y;

                    // Off-image pixels are skipped without ending the walk, so a line that leaves
                    // the image and comes back still measures across.
                    if ((x < 0) || (x >= width) || (y < 0) || (y >= height))
                        continue;

                    if (!isBorder(image[x, y]))
                        continue;

                    if (!first)
                    {
                        ori = new vec2i(x, y);
                        first = true;
                    }

                    dest = new vec2i(x, y);
                }

                // A single border pixel has no width, so the line is left out.
                if (!first || (ori == dest))
                    continue;

                // Generate points expressed in normalized units

                var o = unitsPerPixel * ((Vector2)ori - originPixel);
                // Pixels go back to shape units by the inverse mapping. At 20 pixels per unit,
                // border hits 30 pixels apart along x give 1.5 units.
                var d = unitsPerPixel * ((Vector2)dest - originPixel);

                // Dictionary.Add throws if the same line appears twice in Lines.
                results.Add(line, Vector2.Distance(o, d));
            }

            return results;
        }

        /// <summary>
        /// Same per-line pass without an image: the straight distance between the two endpoints, in
        /// shape units. Lines whose endpoints can't be resolved are skipped.
        /// </summary>
        public static Dictionary<RoundShapeLocalLines.Line, float> MeasureRoundShapeLocalLinesLength(
            RoundShape2D shape,
            RoundShapeLocalLines localLines)
        {
            List<RoundShapeLocalLines.Line> lines = localLines.Lines;
            int linesCount = lines?.Count ?? 0;

            var results = new Dictionary<RoundShapeLocalLines.Line, float>(linesCount);

            for (int i = linesCount-1; i >= 0; i--)
            {
                RoundShapeLocalLines.Line line = lines[i];

                if (!line.TryGetPointPositions(shape, out Vector2 point1, out Vector2 point2))
                    continue;

                results.Add(line, Vector2.Distance(point1, point2));
            }

            return results;
        }

        #endregion MEASURE BETWEEN BORDERS

        #region MAGNETIZE METHODS

        /// <summary>
        /// Moves the shape's nodes toward edge pixels over repeated passes. Each pass rebuilds the
        /// contours, matches edge pixels to contour parts, moves nodes by the blended forces, then
        /// runs the constraints. The loop stops after maxIterations passes, or sooner once the
        /// largest node move is at most maxDisplacementStopThreshold and ApplyConstraints returns
        /// false. magnetizeRadius is in shape units. A maxIterations of 0 or less leaves the shape
        /// unchanged.
        /// </summary>
        public static void MagnetizeRoundShapeOnContours
        (
            RoundShape2D shape,
            bool[,] edges,
            Vector2[,] gradients,
            Vector2 originPixel,
            float pixelsPerUnit,
            float magnetizeRadius,
            float maxDisplacementStopThreshold,
            int maxIterations,
            float pixelForcesBlendFactor,
            int maxConstraintIterationsPerIteration,
            float maxRotationDegreesPerConstraintIteration
        )
        {
            // A blend factor of 0 gives zero node moves; 1 applies the full forces.
            pixelForcesBlendFactor = Mathf.Clamp01(pixelForcesBlendFactor);

            // Connections links map

            var linksDataMap = CreateLinkDataMap(shape);

            // The force accumulators persist across passes and are reset after each application,
            // so every pass starts from zero. The link data map is built once, before the loop.
            var nodeForces = new Dictionary<RoundShape2D.Node, RoundShapeNodeForces>();

            var contourBoundsBuffer = new BetterList<Rect>();

            var linkContoursBuffer = new BetterList<Segment2D>();

            for (int it = maxIterations; it > 0; it--)
            {
                bool done = true;

                // Contours are rebuilt from the nodes moved in the previous pass, so matching uses
                // the current shape.
                RoundShape2D.Contours contours = shape.GenerateContours();

                CalculateBorderMagnetizationForces(
                    contours,
                    edges,
                    gradients,
                    originPixel,
                    pixelsPerUnit,
                    magnetizeRadius,
                    nodeForces,
                    linksDataMap,
                    contourBoundsBuffer,
                    linkContoursBuffer
                );

                float maxAppliedDisplacement = ApplyAndResetRoundShapeNodeForces(nodeForces, pixelForcesBlendFactor);

                // Stopping needs both a small node move here and a false result from
                // ApplyConstraints below.
                if (maxAppliedDisplacement > maxDisplacementStopThreshold)
                    done = false;

                if (shape.ApplyConstraints(maxConstraintIterationsPerIteration, maxRotationDegreesPerConstraintIteration))
                    done = false;

                if (done)
                    break;
            }
        }

        /// <summary>
        /// Holds one entry per link that RoundShape2DLinkData.TryCreate accepts. Other links get no
        /// magnetization forces.
        /// </summary>
        public static Dictionary<RoundShape2D.Link, RoundShape2DLinkData> CreateLinkDataMap(RoundShape2D shape)
        {
            var linkDataMap = new Dictionary<RoundShape2D.Link, RoundShape2DLinkData>();

            List<RoundShape2D.Link> links = shape.Links;
            for (int i = links.Count - 1; i >= 0; i--)
            {
                RoundShape2D.Link link = links[i];

                if (RoundShape2DLinkData.TryCreate(shape, link, out RoundShape2DLinkData ld))
                    linkDataMap.Add(link, ld);
            }

            return linkDataMap;
        }

        /// <summary>
        /// Creates the accumulator on first use, so only nodes that receive a force appear in the
        /// map.
        /// </summary>
        private static RoundShapeNodeForces GetNodeForces(
            Dictionary<RoundShape2D.Node, RoundShapeNodeForces> forcesMap,
            RoundShape2D.Node node)
        {
            if (!forcesMap.TryGetValue(node, out RoundShapeNodeForces forces))
                forcesMap.Add(node, forces = new RoundShapeNodeForces());
            return forces;
        }

        /// <summary>
        /// Scans every pixel of the edge map. Each edge pixel is taken into shape units, with its
        /// gradient direction as its normal. Among the parts whose enlarged bounds contain it, the
        /// one with the lowest match cost wins, and that part's handler records a force. Pixels
        /// near no contour add nothing.
        /// </summary>
        private static void CalculateBorderMagnetizationForces(
            RoundShape2D.Contours contours,
            bool[,] edges,
            Vector2[,] gradients,
            Vector2 originPixel,
            float pixelsPerUnit,
            float magnetizeRadius,
            Dictionary<RoundShape2D.Node, RoundShapeNodeForces> nodeForces,
            IDictionary<RoundShape2D.Link, RoundShape2DLinkData> linkDataMap,
            BetterList<Rect> contourBoundsBuffer,
            BetterList<Segment2D> linkContoursBuffer)
        {
            List<IShape2DContourPart> contourParts = ToShape2DContourParts(
                contours,
                magnetizeRadius,
                nodeForces,
                linkDataMap);

            float unitsPerPixel = 1f/pixelsPerUnit;
            float sqrMagnetizeRadius = magnetizeRadius * magnetizeRadius;

            int
            width = edges.GetLength(0),
            height = edges.GetLength(1);

            for (int x = width - 1; x >= 0; x--)
            {
                for (int y = height - 1; y >= 0; y--)
                {

                    if (!edges[x, y])
                        continue;

                    var pixelPoint = new Vector2(x, y);
                    // The inverse of the drawing map: at origin (100, 50) and 20 pixels per unit,
                    // pixel (120, 40) becomes the point (1, -0.5).
                    Vector2 point = unitsPerPixel * (pixelPoint - originPixel);
                    // Vector2.normalized gives a zero vector for a zero gradient, so such a pixel
                    // has no normal direction.
                    Vector2 normal = gradients[x, y].normalized;

                    IShape2DContourPart bestPart = null;

                    IShapeContour2D bestContour = null;
                    float bestMatchCost = float.PositiveInfinity;
                    Vector2 bestContourPoint = default;

                    for (int i = contourParts.Count - 1; i >= 0; i--)
                    {
                        IShape2DContourPart part = contourParts[i];

                        // Part bounds are in shape units and already include the radius, so this
                        // cheap test drops parts that are out of reach.
                        if (!part.Bounds.Contains(point))
                            continue;

                        if (!part.TryGetClosestContour(
                            point,
                            normal,
                            sqrMagnetizeRadius,
                            out IShapeContour2D contour,
                            out Vector2 closestContourPoint,
                            out float matchCost))
                            continue;

                        // Only a strictly lower cost replaces the best, so on a tie the part
                        // checked first, the one with the higher index, keeps the match.
                        if (matchCost >= bestMatchCost)
                            continue;

                        bestPart = part;
                        bestContour = contour;
                        bestContourPoint = closestContourPoint;
                        bestMatchCost = matchCost;
                    }

                    // The contour normal is taken at the matched point and passed to the part's
                    // handler along with the pixel data.
                    if (bestPart != null)
                    {
                        // Use delta to apply deformations

                        bestPart.HandleDelta(
                            point,
                            normal,
                            bestContourPoint,
                            bestContour.GetNormalAt(bestContourPoint));
                    }
                }
            }
        }

        /// <summary>
        /// Pulls one node toward an edge pixel matched on one of its arcs; d runs from the arc
        /// point to the pixel. Influence grows as the normals align and shrinks with distance.
        /// Parallel normals at distance 2 give (0.1 + 1) / (1 + 0.2) ≈ 0.92, and perpendicular ones
        /// give 0.1 / 1.2 ≈ 0.08. The contour normal decides which sides of the node take the
        /// offset.
        /// </summary>
        private static void AddNodeBorderDeltaMagnetizationForce(
            RoundShape2D.Node node,
            RoundShapeNodeForces forces,
            Vector2 borderPoint,
            Vector2 borderNormal,
            Vector2 contourPoint,
            Vector2 contourNormal)
        {
            Vector2 d = borderPoint - contourPoint;

            // Normal matching

            float matchFactor = Mathf.Abs(Vector2.Dot(contourNormal, borderNormal)); // 0 to 1f

            // Magnetize influence

            float influence = (0.1f + matchFactor) / (1f + 0.1f * d.magnitude);

            // Balance

            var balance = NormalToBalance(contourNormal);

            // Influence node forces

            InfluenceNodeForces(forces, d, influence, balance);
        }

        /// <summary>
        /// Turns an edge pixel matched on a link side into forces on both end nodes. The segment is
        /// rotated about the matched point by MathUtils.SignedAngleRad between the two normals,
        /// then shifted by d. Each end node is pushed by how far its end moved. Because matchFactor
        /// is non-negative after the flips, influence is between 1 and 2 divided by the distance
        /// term.
        /// </summary>
        private static void AddLinkBorderDeltaMagnetizationForce(
            RoundShape2DLinkData link,
            Dictionary<RoundShape2D.Node, RoundShapeNodeForces> forcesMap,
            Vector2 borderPoint,
            Vector2 borderNormal,
            Vector2 contourPoint,
            Vector2 contourNormal)
        {
            var segment = link.Segment;

            Vector2 d = borderPoint - contourPoint;

            // offset runs from the segment start to the matched point. Flipping the contour normal
            // to a non-negative dot product with it gives a consistent side for the border normal
            // to be aligned to.
            Vector2 offset = contourPoint - segment.start;

            if (Vector2.Dot(offset, contourNormal) < 0f)
                contourNormal = -contourNormal;

            // Check which end of the normal do we erase

            float matchFactor = Vector2.Dot(contourNormal, borderNormal);

            if (matchFactor < 0f) // Opposite normals ??
            {
                matchFactor = -matchFactor;
                borderNormal = -borderNormal;
            }

            // Extract compensation offset

            var segStart = segment.start;
            var segEnd = segment.end;

            float deltaAngleRad = MathUtils.SignedAngleRad(contourNormal, borderNormal);
            
            // rotate start and end around contour point

            segStart = segStart.RotatedOfRadiansAround(contourPoint, deltaAngleRad);
            segEnd = segEnd.RotatedOfRadiansAround(contourPoint, deltaAngleRad);

            // Apply translation

            segStart += d;
            segEnd += d;

            // Influence factor

            float influence = (1f + matchFactor) / (1f + 0.1f * d.magnitude);

            // Balance node forces

            var balance = Vector2.Lerp(new Vector2(.5f, .5f), NormalToBalance(borderNormal), .15f);

            // Update association

            Vector2 deltaStart = segStart - segment.start;
            // The balance leans only 15% away from an even split. With border normal (1, 0),
            // NormalToBalance gives (1, 0.5), the lerp gives (0.575, 0.5), and the right side
            // takes 57.5% of the x push.
            Vector2 deltaEnd = segEnd - segment.end;

            InfluenceNodeForces(GetNodeForces(forcesMap, link.n1), deltaStart, influence, balance);
            InfluenceNodeForces(GetNodeForces(forcesMap, link.n2), deltaEnd, influence, balance);

        }

        /// <summary>
        /// Maps each normal component from -1..1 to a 0..1 share. (1, 0) gives (1, 0.5), so all of
        /// an x push goes to the right side and a y push is split evenly.
        /// </summary>
        private static Vector2 NormalToBalance(Vector2 normal)
        {
            return .5f * (Vector2.one + normal);
        }

        /// <summary>
        /// Both opposite sides get the same target offset, weighted by balance and 1 - balance.
        /// ApplyAndResetRoundShapeNodeForces later reads matching side values as a move and
        /// opposing ones as a radius change.
        /// </summary>
        private static void InfluenceNodeForces(RoundShapeNodeForces forces, Vector2 delta, float influence, Vector2 balance)
        {
            forces.right.InfluenceToward(delta.x, balance.x * influence);
            forces.left.InfluenceToward(delta.x, (1f - balance.x) * influence);

            forces.top.InfluenceToward(delta.y, balance.y * influence);
            forces.bottom.InfluenceToward(delta.y, (1f - balance.y) * influence);
        }

        /// <summary>
        /// Union of all contour bounds, grown by enlargeRadius on every side. A null or empty list
        /// gives a zero-size rect at the origin, which Rect.Contains rejects for every point, so
        /// such a part can never match.
        /// </summary>
        private static Rect GetContourBounds<CONTOUR>(IList<CONTOUR> contours, float enlargeRadius)
            where CONTOUR : IShapeContour2D
        {
            int count = contours?.Count ?? 0;

            if (count == 0)
                return new Rect();

            Rect bounds = contours[0].Bounds;

            for (int i = count-1; i > 0; i--)
            {
                bounds = RectUtils.GetEncapsulatingRect(bounds, contours[i].Bounds);
            }

            return Enlarge(bounds, enlargeRadius);
        }

        /// <summary>
        /// Fills the buffer with one rect per contour in list order, grows each by magnetizeRadius,
        /// transforms each with originPixel and pixelsPerUnit, and returns their union. Growing
        /// before the transform keeps the radius in shape units. IterateContourDeltas relies on the
        /// buffer index matching the contour index.
        /// </summary>
        private static Rect GetContourPixelBounds<CONTOUR>(
            IList<CONTOUR> contours,
            Vector2 originPixel,
            float pixelsPerUnit,
            float magnetizeRadius,
            BetterList<Rect> contourBoundsBuffer)
            where CONTOUR : IShapeContour2D
        {
            contourBoundsBuffer.Clear();

            Append2DAreasListBounds(contours, contourBoundsBuffer);

            EnlargeBounds(contourBoundsBuffer, magnetizeRadius);

            TransformBounds(contourBoundsBuffer, originPixel, pixelsPerUnit);

            return RectUtils.GetEncapsulatingRect(contourBoundsBuffer);
        }

        /// <summary>
        /// Per-contour form of the edge scan. Only pixels inside the union box are visited, and
        /// each edge pixel goes to the nearest contour, by plain distance within magnetizeRadius,
        /// whose own pixel box contains it. Ties go to the lowest index, because the loop runs
        /// downward and &lt;= replaces the best.
        /// </summary>
        private static void IterateContourDeltas<CONTOUR>(
            IList<CONTOUR> contours,
            bool[,] edges,
            Vector2[,] gradients,
            Vector2 originPixel,
            float pixelsPerUnit,
            float magnetizeRadius,
            BetterList<Rect> contourBoundsBuffer,
            ContourDeltaHandler handler)
            where CONTOUR : IShapeContour2D
        {
            int contourCount = contours.Count;

            if (contourCount == 0)
                return;

            float unitsPerPixel = 1f / pixelsPerUnit;
            float sqrMagnetizeRadius = magnetizeRadius * magnetizeRadius;

            int
            width = edges.GetLength(0),
            height = edges.GetLength(1);

            Rect bounds = GetContourPixelBounds(
                contours,
                originPixel,
                pixelsPerUnit,
                magnetizeRadius,
                contourBoundsBuffer);

            ToPixelBounds(bounds, width, height, out int xMin, out int xMax, out int yMin, out int yMax);

            for (int x = xMin; x <= xMax; x++)
            {
                for (int y = yMin; y <= yMax; y++)
                {
                    if (!edges[x, y])
                        continue;

                    var pixelPoint = new Vector2(x, y);
                    Vector2 point = unitsPerPixel * (pixelPoint-originPixel);

                    // Starting from the squared radius makes the radius the cut-off, and <= lets a
                    // point exactly at the radius match.
                    float bestSqrDist = sqrMagnetizeRadius;
                    Vector2 bestRes = new Vector2(), delta = new Vector2();
                    int match = -1;
                    for (int i = contourCount - 1; i >= 0; i--)
                    {
                        if (!contourBoundsBuffer[i].Contains(pixelPoint))
                            continue;

                        var res = contours[i].GetClosestPointOf(point);
                        delta = res - point;
                        float sqrDist = delta.sqrMagnitude;
                        if (sqrDist <= bestSqrDist)
                        {
                            bestSqrDist = sqrDist;
                            bestRes = res;
                            match = i;
                        }
                    }

                    if (match >= 0)
                    {
                        // Use delta to apply deformations

                        handler(point, gradients[x, y].normalized, bestRes, contours[match].GetNormalAt(bestRes));
                    }
                }
            }
        }

        /// <summary>
        /// Receives the edge pixel in shape units with its unit normal, and the matched contour
        /// point with the contour normal there.
        /// </summary>
        private delegate void ContourDeltaHandler(Vector2 borderPoint, Vector2 borderNormal,
            Vector2 contourPoint, Vector2 contourNormal);

        /// <summary>
        /// A group of contours with one bounding rect, fixed at construction, and one handler that
        /// turns a match into node forces. A fresh set of parts is built from new contours on every
        /// pass.
        /// </summary>
        private class Shape2DContourPart<CONTOUR> : IShape2DContourPart
            where CONTOUR : IShapeContour2D
        {
            private Rect bounds;
            private IList<CONTOUR> contours;
            private ContourDeltaHandler handleDelta;

            public Shape2DContourPart(Rect bounds, IList<CONTOUR> contours, ContourDeltaHandler handleDelta)
            {
                this.bounds = bounds;
                this.contours = contours;
                this.handleDelta = handleDelta;
            }

            public Shape2DContourPart(
                IList<CONTOUR> contours,
                ContourDeltaHandler handleDelta,
                float magnetizeRadius)
                : this(GetContourBounds(contours, magnetizeRadius), contours, handleDelta) { }

            public Rect Bounds => bounds;

            public ContourDeltaHandler HandleDelta => handleDelta;

            IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

            /// <summary>
            /// Yields the contours in list order; a null list yields nothing.
            /// </summary>
            public IEnumerator<IShapeContour2D> GetEnumerator()
            {
                int count = contours?.Count ?? 0;
                for (int i = 0; i < count; i++)
                    yield return contours[i];
            }

            /// <summary>
            /// The distance cut uses the true squared distance, but the ranking divides it by the
            /// absolute cosine between the normals, so a contour whose normal matches the edge
            /// normal costs less. On a miss the cost is infinity.
            /// </summary>
            public bool TryGetClosestContour(
                Vector2 point,
                Vector2 normal,
                float sqrMagnetizeRadius,
                out IShapeContour2D closestContour,
                out Vector2 closestContourPoint,
                out float matchCost)
            {
                closestContourPoint = new Vector2();
                float bestMatchCost = float.PositiveInfinity;
                int contourIndex = -1;

                for (int i = contours.Count - 1; i >= 0; i--)
                {
                    Vector2 localNormal;
                    Vector2 contourPoint = contours[i].GetClosestNormalMatchingPoint(point, normal, out localNormal);

                    Vector2 delta = contourPoint - point;

                    float sqrDist = delta.sqrMagnitude;

                    if (sqrDist > sqrMagnetizeRadius)
                        continue;

                    float cosNormalAngleWeight = Mathf.Abs(Vector2.Dot(normal, localNormal));

                    // Example: a squared distance of 0.04 with normals 60° apart, cosine 0.5,
                    // costs 0.08. Perpendicular normals hit the 1e-6 floor and cost a million
                    // times the squared distance, yet still count as a match within the radius.
                    float cost = sqrDist / Mathf.Max(cosNormalAngleWeight, 1e-6f);

                    if (cost < bestMatchCost)
                    {
                        bestMatchCost = cost;
                        closestContourPoint = contourPoint;
                        contourIndex = i;
                    }
                }

                matchCost = bestMatchCost;

                if (contourIndex >= 0)
                {
                    closestContour = contours[contourIndex];
                    return true;
                }
                else
                {
                    closestContour = null;
                    return false;
                }
            }
        }

        /// <summary>
        /// What the edge scan needs from a part: bounds to pre-filter pixels, a best-match search,
        /// and the handler to call on a match.
        /// </summary>
        private interface IShape2DContourPart : IEnumerable<IShapeContour2D>
        {
            Rect Bounds { get; }
            bool TryGetClosestContour(
                Vector2 point,
                Vector2 normal,
                float sqrMagnetizeRadius,
                out IShapeContour2D closestContour,
                out Vector2 closestContourPoint,
                out float matchCost);

            ContourDeltaHandler HandleDelta { get; }
        }

        /// <summary>
        /// Builds one part per node from its arcs, and up to two per link, one per non-empty side,
        /// with both sides sharing one handler. Links missing from linkDataMap are skipped, so
        /// their contours attract nothing. The capacity covers the largest possible count, nodes
        /// plus two per link.
        /// </summary>
        private static List<IShape2DContourPart> ToShape2DContourParts(
            RoundShape2D.Contours contours,
            float magnetizeRadius,
            Dictionary<RoundShape2D.Node, RoundShapeNodeForces> nodeForces,
            IDictionary<RoundShape2D.Link, RoundShape2DLinkData> linkDataMap)
        {
            var list = new List<IShape2DContourPart>
            (
                contours.nodesContours.Count + 2 * contours.linksContours.Count
            );

            // node and ld are declared inside the loop body, so each lambda keeps its own node or
            // link data.
            foreach (var kv in contours.nodesContours)
            {
                RoundShape2D.Node node = kv.Key;
                List<Arc2D> arcs = kv.Value;

                list.Add
                (
                    new Shape2DContourPart<Arc2D>
                    (
                        arcs,
                        (borderPoint, borderNormal, contourPoint, contourNormal) =>
                        {
                            // Add magnetization delta influenced by such compensation

                            AddNodeBorderDeltaMagnetizationForce(
                                node,
                                GetNodeForces(nodeForces, node),
                                borderPoint,
                                borderNormal,
                                contourPoint,
                                contourNormal);
                        },
                        magnetizeRadius
                    )
                );
            }

            foreach (var kv in contours.linksContours)
            {
                RoundShape2D.Link link = kv.Key;
                RoundShape2D.LinkContours linkContours = kv.Value;

                if (!linkDataMap.TryGetValue(link, out RoundShape2DLinkData ld))
                    continue;

                var handler = new ContourDeltaHandler
                (
                    (borderPoint, borderNormal, contourPoint, contourNormal) =>
                        AddLinkBorderDeltaMagnetizationForce(ld, nodeForces, borderPoint, borderNormal, contourPoint, contourNormal)
                );

                if (linkContours.leftContours.Count > 0)
                    list.Add(new Shape2DContourPart<Segment2D>(linkContours.leftContours, handler, magnetizeRadius));

                if (linkContours.rightContours.Count > 0)
                    list.Add(new Shape2DContourPart<Segment2D>(linkContours.rightContours, handler, magnetizeRadius));
            }

            return list;
        }

        /// <summary>
        /// Appends each area's bounds in list order.
        /// </summary>
        private static void Append2DAreasListBounds<AREA>(IList<AREA> areas, ICollection<Rect> target)
            where AREA : IArea2D
        {
            int count = areas.Count;
            for (int i = 0; i < count; i++)
                target.Add(areas[i].Bounds);
        }

        /// <summary>
        /// Grows each rect in place by radius on all four sides.
        /// </summary>
        private static void EnlargeBounds(IList<Rect> bounds, float radius)
        {
            for (int i = bounds.Count-1; i >= 0; i--)
            {
                var b = bounds[i];
                bounds[i] = Rect.MinMaxRect(
                    b.xMin - radius,
                    b.yMin - radius,
                    b.xMax + radius,
                    b.yMax + radius
                );
            }
        }

        private static Rect Enlarge(Rect r, float radius)
        {
            return Rect.MinMaxRect(
                    r.xMin - radius,
                    r.yMin - radius,
                    r.xMax + radius,
                    r.yMax + radius
                );
        }

        private static void TransformBounds(IList<Rect> bounds, Vector2 translation, float scale)
        {
            for (int i = bounds.Count - 1; i >= 0; i--)
                bounds[i] = RectUtils.TransformRect(bounds[i], translation, scale);
        }

        /// <summary>
        /// Turns a pixel-space rect into an inclusive index range inside the image, rounding
        /// inward: x from 2.3 to 7.8 becomes columns 3 to 7.
        /// </summary>
        private static void ToPixelBounds(Rect bounds, int imgWidth, int imgHeight, out int xMin, out int xMax, out int yMin, out int yMax)
        {
            xMin = Mathf.Clamp(Mathf.CeilToInt(bounds.xMin), 0, imgWidth - 1);
            xMax = Mathf.Clamp(Mathf.FloorToInt(bounds.xMax), 0, imgWidth - 1);

            yMin = Mathf.Clamp(Mathf.CeilToInt(bounds.yMin), 0, imgHeight - 1);
            yMax = Mathf.Clamp(Mathf.FloorToInt(bounds.yMax), 0, imgHeight - 1);
        }

        /// <summary>
        /// Four weighted accumulators, one per side of a node. x offsets feed left and right, y
        /// offsets feed top and bottom.
        /// </summary>
        private class RoundShapeNodeForces
        {
            public WeightedFloat
                left = new WeightedFloat(0, 0),
                right = new WeightedFloat(0, 0),
                top = new WeightedFloat(0, 0),
                bottom = new WeightedFloat(0, 0);

            public void Reset()
            {
                left.Reset(0);
                right.Reset(0);
                top.Reset(0);
                bottom.Reset(0);
            }
        }

        /// <summary>
        /// Turns each node's side values into a move and a radius change, scales both by
        /// blendFactor, applies them and clears the accumulators. The centre moves by the mean of
        /// opposite sides, the radius by the mean half-difference. Example with right 2, the rest 0
        /// and blend 1: the centre moves (1, 0), the radius grows 0.5 and the displacement is 1.5.
        /// Returns the largest displacement, or 0 for an empty map.
        /// </summary>
        private static float ApplyAndResetRoundShapeNodeForces(
            IDictionary<RoundShape2D.Node, RoundShapeNodeForces> nodeForces,
            float blendFactor
        )
        {
            float maxDisplacement = 0f;

            foreach (var kv in nodeForces)
            {
                RoundShape2D.Node node = kv.Key;
                RoundShapeNodeForces forces = kv.Value;

                float lp = forces.left.value;
                float rp = forces.right.value;
                float tp = forces.top.value;
                float bp = forces.bottom.value;

                var centerDisplacement = .5f * new Vector2(lp + rp, tp + bp);
                var radiusDisplacement = .5f * new Vector2(rp - lp, tp - bp);

                Vector2 centerB = blendFactor * centerDisplacement;
                float radiusB = blendFactor * .5f * (radiusDisplacement.x + radiusDisplacement.y);

                float displacement = centerB.magnitude + Mathf.Abs(radiusB);
                if (displacement > maxDisplacement)
                    maxDisplacement = displacement;

                node.center += centerB;
                node.radius += radiusB;

                forces.Reset();
            }

            return maxDisplacement;
        }

        #endregion MAGNETIZE METHODS

        #region VALUE SPACE METHODS

        /// <summary>
        /// Finds the index along axis that splits the total weight of the slices across that axis
        /// most evenly. Two cursors start at the ends; each step adds the next slice to the lighter
        /// side, the left on ties, and moves that cursor inward until they meet. Example along axis
        /// 0 with column weights 1, 1, 1, 4: left takes 0, right takes 3, left takes 1, and the
        /// result is 2.
        /// </summary>
        public static int GetMedian<T>(T[,] image, int axis, Func<T, float> getWeight)
        {
            int
            other = (axis == 0) ? 1 : 0,
            count = image.GetLength(other);

            // Reads cell (i, j) with i along axis and j along the other axis, so one loop serves
            // both columns and rows.
            Func<int, int, T> getColor = (i, j) => image[axis == 0 ? i : j, axis == 0 ? j : i];

            float wl = 0f, wr = 0f;

            int l = 0, r = image.GetLength(axis)-1;

            while (l < r)
            {
                int li = (wl <= wr) ? l : r;

                float w = 0f;
                for (int j = count-1; j >= 0; j--)
                {
                    w += getWeight(getColor(li, j));
                }

                if (wl <= wr)
                {
                    wl += w;
                    l++;
                }
                else
                {
                    wr += w;
                    r--;
                }
            }

            return l;
        }

        #endregion VALUE SPACE METHODS

    }

}
