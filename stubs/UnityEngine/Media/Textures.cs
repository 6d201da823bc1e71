// Stand-in for Unity's textures: Texture2D with real pixels (rows bottom-up), PNG/JPG in and out, render and webcam textures, sprites and text assets.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Texture2D keeps real pixels, decodes images with StbImageSharp and encodes PNGs with
    /// StbImageWriteSharp, while render textures, the webcam, sprites and text assets mostly hold
    /// what they are given; no GPU copy or real mip levels exist, so a read sees the last write at
    /// once.
    /// </summary>
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, R16 = 9, DXT1 = 10, DXT5 = 12, RGBA4444 = 13, BGRA32 = 14, RGBAHalf = 17, RGBAFloat = 20, ETC_RGB4 = 34, ETC2_RGBA8 = 47, ASTC_6x6 = 50 }
    public enum TextureWrapMode { Repeat, Clamp, Mirror, MirrorOnce }
    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Default = 7, RGB565 = 4, ARGB4444 = 5 }

    public class Texture : Object
    {
        [SerializeField] internal int m_Width;
        [SerializeField] internal int m_Height;

        public virtual int width { get { return m_Width; } set { m_Width = value; } }
        public virtual int height { get { return m_Height; } set { m_Height = value; } }
        public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Repeat;
    }

    /// <summary>A texture whose pixels are kept as Color32, row by row from the bottom, as Unity stores them.</summary>
    public sealed class Texture2D : Texture
    {
        /// <summary>The blank frame's colour: the grey a new texture is filled with.</summary>
        static readonly Color32 Blank = new Color32(205, 205, 205, 255);

        Color32[] pixels;

        /// <summary>The image on the device's screen (what the camera sees); the device stand-ins may set it. Null gives a blank grey frame.</summary>
        public static Texture2D ScreenImage { get; set; }

        static Texture2D blankScreen;

        internal static Texture2D CurrentScreen()
        {
            if (ScreenImage != null) return ScreenImage;
            if (blankScreen == null || blankScreen.m_Width != Screen.width || blankScreen.m_Height != Screen.height)
                blankScreen = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
            return blankScreen;
        }

        Texture2D() : this(2, 2) { }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height, textureFormat, mipChain, false) { }
        /// <summary>
        /// The mipChain and linear flags are ignored here, while Unity uses them to allocate mip
        /// levels and to choose linear or sRGB sampling.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
        {
            name = "";
            format = textureFormat;
            Allocate(width, height);
        }

        void Allocate(int w, int h)
        {
            m_Width = Math.Max(0, w);
            m_Height = Math.Max(0, h);
            pixels = new Color32[m_Width * m_Height];
            for (int i = 0; i < pixels.Length; i++) pixels[i] = Blank;
        }

        public override int width { get { return m_Width; } set { throw new UnityException("Texture2D width can't be set; use Reinitialize."); } }
        public override int height { get { return m_Height; } set { throw new UnityException("Texture2D height can't be set; use Reinitialize."); } }
        public TextureFormat format { get; private set; }

        int Wrap(int v, int size)
        {
            if (size == 0) return 0;
            if (wrapMode == TextureWrapMode.Clamp) return Math.Max(0, Math.Min(size - 1, v));
            int m = v % size;
            return m < 0 ? m + size : m;
        }

        public Color GetPixel(int x, int y) { return pixels[Wrap(y, m_Height) * m_Width + Wrap(x, m_Width)]; }
        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= m_Width || y >= m_Height) return;
            pixels[y * m_Width + x] = color;
        }

        /// <summary>Bilinear sample at normalized coordinates, pixel centres at (i + 0.5) / size, as Unity samples.</summary>
        public Color GetPixelBilinear(float u, float v)
        {
            float x = u * m_Width - 0.5f, y = v * m_Height - 0.5f;
            int x0 = (int)Math.Floor(x), y0 = (int)Math.Floor(y);
            float fx = x - x0, fy = y - y0;
            Color a = Color.Lerp(GetPixel(x0, y0), GetPixel(x0 + 1, y0), fx);
            Color b = Color.Lerp(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), fx);
            return Color.Lerp(a, b, fy);
        }

        /// <summary>The size of a mip level; only level 0 holds pixels, and other levels are sampled from it.</summary>
        void MipSize(int level, out int w, out int h)
        {
            w = Math.Max(1, m_Width >> level);
            h = Math.Max(1, m_Height >> level);
        }
        public Color[] GetPixels(int miplevel)
        {
            MipSize(miplevel, out int w, out int h);
            Color[] result = new Color[w * h];
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                    result[y * w + x] = pixels[(y * m_Height / h) * m_Width + x * m_Width / w];
            return result;
        }
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight) { return GetPixels(x, y, blockWidth, blockHeight, 0); }
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight, int miplevel)
        {
            CheckBlock(x, y, blockWidth, blockHeight);
            Color[] result = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                    result[j * blockWidth + i] = pixels[(y + j) * m_Width + x + i];
            return result;
        }

        public void SetPixels(Color[] colors) { SetPixels(colors, 0); }
        public void SetPixels(Color[] colors, int miplevel)
        {
            // Writes to any level but 0 are dropped silently here; Unity writes into that mip
            // level.
            if (miplevel != 0) return;
            if (colors.Length < pixels.Length) throw new ArgumentException("Texture2D.SetPixels: size of data to be filled was larger than array passed in.");
            for (int i = 0; i < pixels.Length; i++) pixels[i] = colors[i];
        }
        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors) { SetPixels(x, y, blockWidth, blockHeight, colors, 0); }
        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors, int miplevel)
        {
            if (miplevel != 0) return;
            CheckBlock(x, y, blockWidth, blockHeight);
            if (colors.Length < blockWidth * blockHeight) throw new ArgumentException("Texture2D.SetPixels: size of data to be filled was larger than array passed in.");
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                    pixels[(y + j) * m_Width + x + i] = colors[j * blockWidth + i];
        }

        void CheckBlock(int x, int y, int w, int h)
        {
            if (x < 0 || y < 0 || w < 0 || h < 0 || x + w > m_Width || y + h > m_Height)
                throw new ArgumentException("Texture2D: block (" + x + ", " + y + ", " + w + ", " + h + ") is out of bounds of a " + m_Width + "x" + m_Height + " texture.");
        }

        public Color32[] GetPixels32() { return (Color32[])pixels.Clone(); }
        public void SetPixels32(Color32[] colors) { SetPixels32(colors, 0); }
        public void SetPixels32(Color32[] colors, int miplevel)
        {
            if (miplevel != 0) return;
            if (colors.Length < pixels.Length) throw new ArgumentException("Texture2D.SetPixels32: size of data to be filled was larger than array passed in.");
            Array.Copy(colors, pixels, pixels.Length);
        }

        /// <summary>
        /// Does nothing here, as pixels are read straight from the array; in Unity, Apply uploads
        /// changed pixels to the GPU and can rebuild mip levels.
        /// </summary>
        public void Apply() { }

        /// <summary>Reallocates the texture: the old pixels are dropped.</summary>
        public bool Resize(int width, int height) { Allocate(width, height); return true; }

        /// <summary>Copies a rect of the active render texture, or of the screen when none is active, to (destX, destY).</summary>
        public void ReadPixels(Rect source, int destX, int destY) { ReadPixels(source, destX, destY, true); }
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
            // Pixels outside either texture are skipped silently and recalculateMipMaps is
            // ignored; Unity logs an error when reading outside the source.
            Texture2D from = RenderTexture.active != null ? RenderTexture.active.Pixels : CurrentScreen();
            int sx = (int)source.x, sy = (int)source.y, w = (int)source.width, h = (int)source.height;
            for (int j = 0; j < h; j++)
            {
                int fy = sy + j, ty = destY + j;
                if (fy < 0 || fy >= from.m_Height || ty < 0 || ty >= m_Height) continue;
                for (int i = 0; i < w; i++)
                {
                    int fx = sx + i, tx = destX + i;
                    if (fx < 0 || fx >= from.m_Width || tx < 0 || tx >= m_Width) continue;
                    pixels[ty * m_Width + tx] = from.pixels[fy * from.m_Width + fx];
                }
            }
        }

        /// <summary>Replaces the texture with a decoded PNG or JPG; false, and the texture unchanged, if the data is not an image.</summary>
        public bool LoadImage(byte[] data) { return LoadImage(data, false); }
        /// <summary>
        /// markNonReadable is ignored, so the pixels stay readable; in Unity it drops the CPU copy
        /// and later pixel reads fail.
        /// </summary>
        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            if (data == null || data.Length == 0) return false;
            StbImageSharp.ImageResult image;
            try
            {
                image = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
            }
            catch (Exception)
            {
                return false;
            }
            bool alpha = image.SourceComp == StbImageSharp.ColorComponents.RedGreenBlueAlpha || image.SourceComp == StbImageSharp.ColorComponents.GreyAlpha;
            format = alpha ? TextureFormat.RGBA32 : TextureFormat.RGB24;
            Allocate(image.Width, image.Height);
            byte[] d = image.Data;
            for (int y = 0; y < m_Height; y++)
            {
                int row = (m_Height - 1 - y) * m_Width * 4;
                for (int x = 0; x < m_Width; x++)
                {
                    int k = row + x * 4;
                    pixels[y * m_Width + x] = new Color32(d[k], d[k + 1], d[k + 2], d[k + 3]);
                }
            }
            return true;
        }

        bool HasAlpha
        {
            get { return format != TextureFormat.RGB24 && format != TextureFormat.RGB565 && format != TextureFormat.DXT1 && format != TextureFormat.ETC_RGB4; }
        }

        /// <summary>The pixels top row first, with 3 or 4 bytes per pixel.</summary>
        byte[] TopDownBytes(int channels)
        {
            byte[] d = new byte[m_Width * m_Height * channels];
            for (int y = 0; y < m_Height; y++)
            {
                int row = (m_Height - 1 - y) * m_Width * channels;
                for (int x = 0; x < m_Width; x++)
                {
                    Color32 c = pixels[y * m_Width + x];
                    int k = row + x * channels;
                    d[k] = c.r;
                    d[k + 1] = c.g;
                    d[k + 2] = c.b;
                    if (channels == 4) d[k + 3] = c.a;
                }
            }
            return d;
        }

        public byte[] EncodeToPNG()
        {
            int channels = HasAlpha ? 4 : 3;
            using (MemoryStream ms = new MemoryStream())
            {
                new StbImageWriteSharp.ImageWriter().WritePng(TopDownBytes(channels), m_Width, m_Height,
                    channels == 4 ? StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha : StbImageWriteSharp.ColorComponents.RedGreenBlue, ms);
                return ms.ToArray();
            }
        }

        /// <summary>Fills the texture with another one scaled to this size (nearest pixel).</summary>
        internal void CopyScaled(Texture2D from)
        {
            if (from == null || from.m_Width == 0 || from.m_Height == 0) return;
            for (int y = 0; y < m_Height; y++)
                for (int x = 0; x < m_Width; x++)
                    pixels[y * m_Width + x] = from.pixels[(y * from.m_Height / m_Height) * from.m_Width + x * from.m_Width / m_Width];
        }
    }

    /// <summary>A render target; its pixels are kept in a Texture2D so that ReadPixels from it works.</summary>
    public class RenderTexture : Texture
    {
        Texture2D backing;

        public static RenderTexture active { get; set; }

        RenderTexture() : this(256, 256, 24) { }
        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
        /// <summary>
        /// Depth and format are discarded here; Unity's RenderTexture keeps them as its depth and
        /// format.
        /// </summary>
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            name = "";
            m_Width = width;
            m_Height = height;
        }

        /// <summary>The pixels, reallocated when the size changed.</summary>
        internal Texture2D Pixels
        {
            get
            {
                if (backing == null || backing.width != m_Width || backing.height != m_Height) backing = new Texture2D(m_Width, m_Height, TextureFormat.RGBA32, false);
                return backing;
            }
        }
        internal void CopyFrom(Texture2D image) { Pixels.CopyScaled(image); }
        public void Release() { backing = null; }
        /// <summary>
        /// Each call makes a new texture with no pooling; Unity reuses released temporaries of
        /// matching size.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer) { return new RenderTexture(width, height, depthBuffer); }
        public static void ReleaseTemporary(RenderTexture temp) { if (temp != null) temp.Release(); }
    }

    public struct WebCamDevice
    {
        public string name { get; internal set; }
    }

    /// <summary>The device's camera: one camera, "Camera 0", giving 1280x720 frames while it plays (16x16 before, as Unity reports).</summary>
    public class WebCamTexture : Texture
    {
        public static WebCamDevice[] devices { get { return new[] { new WebCamDevice { name = "Camera 0" } }; } }

        public WebCamTexture() : this("", 0, 0, 0) { }
        public WebCamTexture(int requestedWidth, int requestedHeight, int requestedFPS) : this("", requestedWidth, requestedHeight, requestedFPS) { }
        /// <summary>
        /// The requested size and frame rate are ignored; Unity tries to match them, while here a
        /// playing camera reports 1280x720.
        /// </summary>
        public WebCamTexture(string deviceName, int requestedWidth, int requestedHeight, int requestedFPS)
        {
            name = "";
            this.deviceName = string.IsNullOrEmpty(deviceName) ? devices[0].name : deviceName;
        }

        public string deviceName { get; set; }
        public bool isPlaying { get; private set; }

        public override int width { get { return isPlaying ? 1280 : 16; } set { } }
        public override int height { get { return isPlaying ? 720 : 16; } set { } }

        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }

        /// <summary>
        /// Each call gives a fresh frame of blank grey, not a camera image, unlike Unity, which
        /// returns the camera's pixels.
        /// </summary>
        Texture2D Frame() { return new Texture2D(width, height, TextureFormat.RGBA32, false); }
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight) { return Frame().GetPixels(x, y, blockWidth, blockHeight); }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        Sprite() { name = ""; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f); }
        /// <summary>
        /// The pivot and pixelsPerUnit are not kept here; Unity stores them as the sprite's pivot
        /// and pixelsPerUnit.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite { texture = texture, rect = rect, name = texture == null ? "" : texture.name };
        }
    }

    public class TextAsset : Object
    {
        byte[] data = new byte[0];

        public TextAsset() { name = ""; }
        public TextAsset(byte[] bytes) { name = ""; data = bytes ?? new byte[0]; }

        public string text { get { return Encoding.UTF8.GetString(data); } }
        public byte[] bytes { get { return data; } }
        public override string ToString() { return text; }
    }
}
