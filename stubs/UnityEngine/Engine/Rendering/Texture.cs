// Stand-in for Unity: Texture, Texture2D and RenderTexture are CPU pixel buffers (Color32, row 0 at the bottom like
// Unity). Get/SetPixel(s), Apply, Resize, ReadPixels from RenderTexture.active and PNG/JPG encode/decode
// (StbImageWriteSharp/StbImageSharp) work for real; mipmaps, compression and the GPU side do not exist.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum TextureFormat
    {
        Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, R16 = 9, DXT1 = 10, DXT5 = 12,
        RGBA4444 = 13, BGRA32 = 14, RHalf = 15, RGHalf = 16, RGBAHalf = 17, RFloat = 18, RGFloat = 19, RGBAFloat = 20,
        R8 = 63,
    }

    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }

    public enum TextureWrapMode { Repeat = 0, Clamp = 1, Mirror = 2, MirrorOnce = 3 }

    public enum RenderTextureFormat
    {
        ARGB32 = 0, Depth = 1, ARGBHalf = 2, Shadowmap = 3, RGB565 = 4, ARGB4444 = 5, ARGB1555 = 6, Default = 7,
        ARGB2101010 = 8, DefaultHDR = 9, ARGBFloat = 11, RGFloat = 12, RGHalf = 13, RFloat = 14, RHalf = 15, R8 = 16,
    }

    public enum RenderTextureReadWrite { Default = 0, Linear = 1, sRGB = 2 }

    public partial class Texture : Object
    {
        internal int _width, _height;
        internal Color32[] _pixels = new Color32[0];

        public virtual int width { get => _width; set => throw new NotSupportedException("Texture.width can't be set on this texture"); }
        public virtual int height { get => _height; set => throw new NotSupportedException("Texture.height can't be set on this texture"); }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Repeat;
        public virtual bool isReadable => true;

        /// <summary>Instantiate copies the pixels, not just the reference to them.</summary>
        internal override Object InstantiateCopy()
        {
            var copy = (Texture)base.InstantiateCopy();
            copy._pixels = (Color32[])_pixels.Clone();
            return copy;
        }

        internal void Allocate(int w, int h)
        {
            if (w < 0 || h < 0) throw new ArgumentException("Texture size can't be negative");
            _width = w; _height = h;
            _pixels = new Color32[w * h];
        }

        /// <summary>Copies a block of pixels between two pixel buffers (clipped to both).</summary>
        internal static void CopyBlock(Texture src, int sx, int sy, int w, int h, Texture dst, int dx, int dy)
        {
            for (int y = 0; y < h; y++)
            {
                int syy = sy + y, dyy = dy + y;
                if (syy < 0 || syy >= src._height || dyy < 0 || dyy >= dst._height) continue;
                for (int x = 0; x < w; x++)
                {
                    int sxx = sx + x, dxx = dx + x;
                    if (sxx < 0 || sxx >= src._width || dxx < 0 || dxx >= dst._width) continue;
                    dst._pixels[dyy * dst._width + dxx] = src._pixels[syy * src._width + sxx];
                }
            }
        }

        /// <summary>Scales src onto the whole of dst (nearest pixel).</summary>
        internal static void CopyScaled(Texture src, Texture dst)
        {
            if (src._width == 0 || src._height == 0) return;
            for (int y = 0; y < dst._height; y++)
            {
                int sy = Math.Min(src._height - 1, (int)((y + 0.5f) * src._height / dst._height));
                for (int x = 0; x < dst._width; x++)
                {
                    int sx = Math.Min(src._width - 1, (int)((x + 0.5f) * src._width / dst._width));
                    dst._pixels[y * dst._width + x] = src._pixels[sy * src._width + sx];
                }
            }
        }
    }

    public partial class Texture2D : Texture
    {
        private TextureFormat _format;
        private bool _readable = true;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true, false) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height, textureFormat, mipChain, false) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
        {
            Allocate(width, height);
            // mipChain and linear are dropped, so the stub keeps a single level and no colour
            // space flag. Unity allocates a mip chain and marks the texture as linear or sRGB.
            _format = textureFormat;
            // A new texture is not blank in Unity; the stand-in starts it fully transparent black.
        }

        public TextureFormat format => _format;
        public override bool isReadable => _readable;

        /// <summary>
        /// Each access builds a new 4x4 texture, while Unity returns the same built-in white
        /// texture every time, so reference comparisons and edits to it behave differently.
        /// </summary>
        public static Texture2D whiteTexture => Solid(new Color32(255, 255, 255, 255));

        private static Texture2D Solid(Color32 c)
        {
            var t = new Texture2D(4, 4, TextureFormat.RGBA32, false);
            for (int i = 0; i < t._pixels.Length; i++) t._pixels[i] = c;
            return t;
        }

        private void CheckReadable()
        {
            if (!_readable)
                throw new InvalidOperationException("Texture '" + name + "' is not readable, the texture memory can not be accessed from scripts. You can make the texture readable in the Texture Import Settings.");
        }

        private Color32 Store(Color32 c)
        {
            // Only these three formats lose a channel here, with alpha forced to 255. Every other
            // format, including Alpha8, R8 and the Half and Float ones, keeps all four channels at
            // 8 bits each. Unity keeps only the format's own channels and floating point values
            // for the Half and Float formats.
            if (_format == TextureFormat.RGB24 || _format == TextureFormat.RGB565 || _format == TextureFormat.DXT1) c.a = 255;
            return c;
        }

        private int Wrap(int v, int size)
        {
            if (size == 0) return 0;
            switch (wrapMode)
            {
                case TextureWrapMode.Clamp: return Math.Max(0, Math.Min(size - 1, v));
                default: return ((v % size) + size) % size;
            }
        }

        public Color GetPixel(int x, int y)
        {
            CheckReadable();
            if (_width == 0 || _height == 0) return new Color(0, 0, 0, 0);
            return _pixels[Wrap(y, _height) * _width + Wrap(x, _width)];
        }

        public void SetPixel(int x, int y, Color color)
        {
            CheckReadable();
            if (x < 0 || y < 0 || x >= _width || y >= _height) return;
            _pixels[y * _width + x] = Store(color);
        }

        public Color[] GetPixels() => GetPixels(0, 0, _width, _height);

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            CheckReadable();
            CheckBlock(x, y, blockWidth, blockHeight);
            var r = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                    r[j * blockWidth + i] = _pixels[(y + j) * _width + x + i];
            return r;
        }

        public void SetPixels(Color[] colors) => SetPixels(0, 0, _width, _height, colors);

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            CheckReadable();
            CheckBlock(x, y, blockWidth, blockHeight);
            if (colors == null || colors.Length < blockWidth * blockHeight)
                throw new ArgumentException("Array size must be at least width*height");
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                    _pixels[(y + j) * _width + x + i] = Store(colors[j * blockWidth + i]);
        }

        public Color32[] GetPixels32() { CheckReadable(); return (Color32[])_pixels.Clone(); }
        /// <summary>
        /// miplevel is ignored and the full-size pixels come back, while in Unity a level above 0
        /// gives that smaller mip level's pixels.
        /// </summary>
        public Color32[] GetPixels32(int miplevel) => GetPixels32();

        public void SetPixels32(Color32[] colors)
        {
            CheckReadable();
            if (colors == null || colors.Length < _pixels.Length)
                throw new ArgumentException("Array size must be at least width*height");
            for (int i = 0; i < _pixels.Length; i++) _pixels[i] = Store(colors[i]);
        }

        public void SetPixels32(int x, int y, int blockWidth, int blockHeight, Color32[] colors)
        {
            CheckReadable();
            CheckBlock(x, y, blockWidth, blockHeight);
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                    _pixels[(y + j) * _width + x + i] = Store(colors[j * blockWidth + i]);
        }

        private void CheckBlock(int x, int y, int w, int h)
        {
            if (x < 0 || y < 0 || w < 0 || h < 0 || x + w > _width || y + h > _height)
                throw new ArgumentException("Texture rectangle is out of bounds (" + x + "," + y + "," + w + "," + h + ") of " + _width + "x" + _height);
        }

        public void Apply() => Apply(true, false);
        public void Apply(bool updateMipmaps) => Apply(updateMipmaps, false);

        /// <summary>Uploads nothing (no GPU); makeNoLongerReadable does make the pixels unreadable from scripts.</summary>
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable)
        {
            CheckReadable();
            if (makeNoLongerReadable) _readable = false;
        }

        /// <summary>New size; the pixels are undefined in Unity, cleared here.</summary>
        public bool Resize(int width, int height)
        {
            CheckReadable();
            Allocate(width, height);
            return true;
        }

        public bool Resize(int width, int height, TextureFormat format, bool hasMipMap)
        {
            CheckReadable();
            Allocate(width, height);
            _format = format;
            return true;
        }

        public void ReadPixels(Rect source, int destX, int destY) => ReadPixels(source, destX, destY, true);

        /// <summary>Reads from RenderTexture.active; with none, from the screen, which the stand-in never draws (black).</summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
            CheckReadable();
            RenderTexture src = RenderTexture.active;
            int sx = (int)source.x, sy = (int)source.y, w = (int)source.width, h = (int)source.height;
            if (src == null)
            {
                for (int y = 0; y < h; y++)
                    for (int x = 0; x < w; x++)
                    {
                        int dx = destX + x, dy = destY + y;
                        if (dx >= 0 && dy >= 0 && dx < _width && dy < _height) _pixels[dy * _width + dx] = new Color32(0, 0, 0, 255);
                    }
                return;
            }
            CopyBlock(src, sx, sy, w, h, this, destX, destY);
            if (_format == TextureFormat.RGB24)
                for (int i = 0; i < _pixels.Length; i++) _pixels[i].a = 255;
        }

        internal void LoadDecoded(int w, int h, byte[] rgba, TextureFormat newFormat)
        {
            Allocate(w, h);
            _format = newFormat;
            for (int y = 0; y < h; y++)
            {
                int srcRow = (h - 1 - y) * w * 4; // image rows are top first, texture rows bottom first
                for (int x = 0; x < w; x++)
                {
                    int o = srcRow + x * 4;
                    _pixels[y * w + x] = new Color32(rgba[o], rgba[o + 1], rgba[o + 2], rgba[o + 3]);
                }
            }
        }

        internal byte[] ToTopDownBytes(int comps)
        {
            var b = new byte[_width * _height * comps];
            for (int y = 0; y < _height; y++)
            {
                int row = (_height - 1 - y) * _width * comps;
                for (int x = 0; x < _width; x++)
                {
                    Color32 c = _pixels[y * _width + x];
                    int o = row + x * comps;
                    b[o] = c.r; b[o + 1] = c.g; b[o + 2] = c.b;
                    if (comps == 4) b[o + 3] = c.a;
                }
            }
            return b;
        }

        internal bool HasAlpha => !(_format == TextureFormat.RGB24 || _format == TextureFormat.RGB565 || _format == TextureFormat.DXT1);
        internal void MarkUnreadable() => _readable = false;
    }

    /// <summary>Image file encoding and decoding for Texture2D (extension methods as in Unity).</summary>
    public static partial class ImageConversion
    {
        public static byte[] EncodeToPNG(this Texture2D tex)
        {
            if (tex == null) throw new ArgumentNullException(nameof(tex));
            if (!tex.isReadable) throw new InvalidOperationException("Texture '" + tex.name + "' is not readable");
            int comps = tex.HasAlpha ? 4 : 3;
            using (var ms = new MemoryStream())
            {
                new StbImageWriteSharp.ImageWriter().WritePng(tex.ToTopDownBytes(comps), tex.width, tex.height,
                    comps == 4 ? StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha : StbImageWriteSharp.ColorComponents.RedGreenBlue, ms);
                return ms.ToArray();
            }
        }

        public static byte[] EncodeToJPG(this Texture2D tex) => EncodeToJPG(tex, 75);

        public static byte[] EncodeToJPG(this Texture2D tex, int quality)
        {
            if (tex == null) throw new ArgumentNullException(nameof(tex));
            if (!tex.isReadable) throw new InvalidOperationException("Texture '" + tex.name + "' is not readable");
            using (var ms = new MemoryStream())
            {
                new StbImageWriteSharp.ImageWriter().WriteJpg(tex.ToTopDownBytes(3), tex.width, tex.height,
                    StbImageWriteSharp.ColorComponents.RedGreenBlue, ms, Math.Max(1, Math.Min(100, quality)));
                return ms.ToArray();
            }
        }

        public static bool LoadImage(this Texture2D tex, byte[] data) => LoadImage(tex, data, false);

        /// <summary>Decodes a PNG or JPG (and the other formats stb reads) into the texture, resizing it.</summary>
        public static bool LoadImage(this Texture2D tex, byte[] data, bool markNonReadable)
        {
            if (tex == null) throw new ArgumentNullException(nameof(tex));
            if (data == null || data.Length == 0) return false;
            StbImageSharp.ImageResult img;
            try { img = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
            catch (Exception) { return false; }
            if (img == null || img.Data == null) return false;
            bool jpg = data.Length > 2 && data[0] == 0xFF && data[1] == 0xD8;
            // Unity loads PNG data as ARGB32 and JPG as RGB24, and it keeps DXT compression when
            // the texture was DXT1 or DXT5 before loading. This stub sets RGBA32 for anything not
            // detected as JPG and drops any earlier format.
            tex.LoadDecoded(img.Width, img.Height, img.Data, jpg ? TextureFormat.RGB24 : TextureFormat.RGBA32);
            if (markNonReadable) tex.MarkUnreadable();
            return true;
        }
    }

    public partial class RenderTexture : Texture
    {
        private static RenderTexture _active;
        private bool _created;

        static RenderTexture()
        {
            EngineHost.ResetHooks += () => { _active = null; };
        }

        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default, RenderTextureReadWrite.Default) { }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : this(width, height, depth, format, RenderTextureReadWrite.Default) { }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format, RenderTextureReadWrite readWrite)
        {
            Allocate(width, height);
            this.depth = depth;
            // format is only recorded: the pixels stay Color32 at 8 bits per channel for every
            // format. Unity's ARGBHalf, ARGBFloat and similar render textures keep floating point
            // values.
            this.format = format;
            this.readWrite = readWrite;
        }

        public static RenderTexture active
        {
            get => _active != null ? _active : null;
            set => _active = value;
        }

        public override int width { get => _width; set => Resize(value, _height); }
        public override int height { get => _height; set => Resize(_width, value); }
        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
        public RenderTextureReadWrite readWrite { get; private set; }
        public int antiAliasing { get; set; } = 1;
        private void Resize(int w, int h)
        {
            if (_created) throw new InvalidOperationException("Setting the size of an already created render texture is not supported");
            Allocate(w, h);
        }

        public bool Create() { _created = true; return true; }
        public void Release() { _created = false; }

        public static RenderTexture GetTemporary(int width, int height) => GetTemporary(width, height, 0, RenderTextureFormat.Default, RenderTextureReadWrite.Default, 1);
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer) => GetTemporary(width, height, depthBuffer, RenderTextureFormat.Default, RenderTextureReadWrite.Default, 1);
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format) => GetTemporary(width, height, depthBuffer, format, RenderTextureReadWrite.Default, 1);
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format, RenderTextureReadWrite readWrite) => GetTemporary(width, height, depthBuffer, format, readWrite, 1);

        /// <summary>A new texture of that description (nothing is pooled).</summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format, RenderTextureReadWrite readWrite, int antiAliasing) =>
            new RenderTexture(width, height, depthBuffer, format, readWrite) { antiAliasing = antiAliasing };

        public static void ReleaseTemporary(RenderTexture temp) => temp.Release();
    }
}
