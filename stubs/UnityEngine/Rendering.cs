// Stand-in for the engine's rendering: renderers, the camera's view, fonts, and textures of real pixels drawn on the CPU.
using System;
using System.Linq;
using BigGustave;
using StandIn;

namespace UnityEngine
{
    /// <summary>
    /// Renderers here only hold their settings and nothing draws them into the screen or a render
    /// texture, unlike Unity.
    /// </summary>
    public class Renderer : Component
    {
        public bool enabled = true;
        public string sortingLayerName = "Default";

        public bool isVisible
        {
            get
            {
                var cam = Camera.main;
                if (!enabled || !gameObject.activeInHierarchy || cam == null) return false;
                // Unity asks whether any camera sees the renderer's bounds, but this checks only
                // the transform's position against the main camera's orthographic view, so a large
                // sprite whose centre is off screen counts as hidden.
                float h = cam.orthographicSize, w = h * Screen.width / Screen.height;
                Vector3 p = transform.position, c = cam.transform.position;
                return Math.Abs(p.x - c.x) <= w && Math.Abs(p.y - c.y) <= h;
            }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public Vector2 size = Vector2.one;
    }

    public class MeshRenderer : Renderer { }

    public class TrailRenderer : Renderer
    {
        public Color startColor = Color.white;
        public Color endColor = Color.white;
        public float startWidth = 1;
    }

    public class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
        public Font font;
        public int fontSize;
        public FontStyle fontStyle;
    }

    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

    public struct CharacterInfo
    {
        public int index;
        public int advance;
    }

    public class Font : Object
    {
        // The glyphs the font can render.
        public CharacterInfo[] characterInfo = new CharacterInfo[0];

        public bool GetCharacterInfo(char ch, out CharacterInfo info, int size, FontStyle style)
        {
            // The size and style arguments are ignored, so a glyph has one entry whatever size or
            // style is asked, while Unity's glyph metrics depend on both.
            info = characterInfo.FirstOrDefault(c => c.index == ch);
            return characterInfo.Any(c => c.index == ch);
        }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5;

        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));
    }

    public sealed class Sprite : Object { }

    public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public enum FilterMode { Point, Bilinear, Trilinear }

    public class Texture : Object
    {
        internal Color[] pixels;
        internal int w, h;

        public int width => w;
        public int height => h;
        public FilterMode filterMode = FilterMode.Bilinear;

        internal void Allocate(int width, int height)
        {
            w = width;
            h = height;
            pixels = new Color[width * height];
        }

        internal Color Sample(float u, float v)
        {
            if (filterMode == FilterMode.Point)
                return pixels[Clamp((int)(v * h), h) * w + Clamp((int)(u * w), w)];
            float x = u * w - 0.5f, y = v * h - 0.5f;
            int x0 = (int)Math.Floor(x), y0 = (int)Math.Floor(y);
            float fx = x - x0, fy = y - y0;
            Color At(int i, int j) => pixels[Clamp(j, h) * w + Clamp(i, w)];
            return Color.Lerp(Color.Lerp(At(x0, y0), At(x0 + 1, y0), fx), Color.Lerp(At(x0, y0 + 1), At(x0 + 1, y0 + 1), fx), fy);
        }

        static int Clamp(int i, int n) => i < 0 ? 0 : i >= n ? n - 1 : i;
    }

    public class Texture2D : Texture
    {
        public TextureFormat format { get; private set; }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            format = textureFormat;
            Allocate(width, height);
        }

        Color Stored(Color c) => format == TextureFormat.RGB24 ? new Color(c.r, c.g, c.b, 1) : c;

        public Color GetPixel(int x, int y) => pixels[(((y % h) + h) % h) * w + ((x % w) + w) % w];

        public Color[] GetPixels() => (Color[])pixels.Clone();

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < w && y < h) pixels[y * w + x] = Stored(color);
        }

        public void SetPixels(Color[] colors)
        {
            for (int i = 0; i < pixels.Length; i++) pixels[i] = Stored(colors[i]);
        }

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                    SetPixel(x + i, y + j, colors[j * blockWidth + i]);
        }

        // Copies a block of the current render target (or the screen) into this texture.
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
            var (target, tw, th) = Graphics.Target();
            for (int j = 0; j < (int)source.height; j++)
                for (int i = 0; i < (int)source.width; i++)
                {
                    int sx = (int)source.x + i, sy = (int)source.y + j;
                    if (sx >= 0 && sy >= 0 && sx < tw && sy < th) SetPixel(destX + i, destY + j, target[sy * tw + sx]);
                }
        }

        /// <summary>
        /// Pixels live only on the CPU here, so writes are seen at once and this does nothing,
        /// while in Unity changes reach the GPU copy only after Apply.
        /// </summary>
        public void Apply(bool updateMipmaps = true) { }

        public bool Resize(int width, int height)
        {
            Allocate(width, height);
            return true;
        }

        public byte[] EncodeToPNG()
        {
            bool alpha = format != TextureFormat.RGB24;
            var png = PngBuilder.Create(w, h, alpha);
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    var c = pixels[y * w + x];
                    png.SetPixel(new Pixel(Byte(c.r), Byte(c.g), Byte(c.b), alpha ? Byte(c.a) : (byte)255, false), x, h - 1 - y);
                }
            return png.Save();
        }

        public bool LoadImage(byte[] data)
        {
            Png png;
            try { png = Png.Open(data); }
            catch (Exception) { return false; }
            format = TextureFormat.ARGB32;
            Allocate(png.Width, png.Height);
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    var p = png.GetPixel(x, h - 1 - y);
                    pixels[y * w + x] = new Color(p.R / 255f, p.G / 255f, p.B / 255f, p.A / 255f);
                }
            return true;
        }

        static byte Byte(float v) => (byte)Math.Round(Mathf.Clamp01(v) * 255);
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active;

        public RenderTexture(int width, int height, int depth) => Allocate(width, height);
    }

    public static class Graphics
    {
        internal static (Color[] pixels, int width, int height) Target() =>
            RenderTexture.active != null ? (RenderTexture.active.pixels, RenderTexture.active.w, RenderTexture.active.h) : ScreenBuffer.Current();

        public static void SetRenderTarget(RenderTexture rt) => RenderTexture.active = rt;

        // Draws the texture upright into the rect, given in the coordinates set by GL.LoadPixelMatrix.
        public static void DrawTexture(Rect screenRect, Texture texture)
        {
            var (target, tw, th) = Target();
            var (left, right, bottom, top) = GL.matrix ?? (0, tw, 0, th);
            for (int j = 0; j < th; j++)
                for (int i = 0; i < tw; i++)
                {
                    float x = left + (i + 0.5f) / tw * (right - left), y = bottom + (j + 0.5f) / th * (top - bottom);
                    float u = (x - screenRect.x) / screenRect.width, v = 1 - (y - screenRect.y) / screenRect.height;
                    if (u >= 0 && u <= 1 && v >= 0 && v <= 1) target[j * tw + i] = texture.Sample(u, v);
                }
        }
    }

    public static class GL
    {
        internal static (float left, float right, float bottom, float top)? matrix;

        public static void LoadPixelMatrix(float left, float right, float bottom, float top) => matrix = (left, right, bottom, top);

        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor)
        {
            if (clearColor) Array.Fill(Graphics.Target().pixels, backgroundColor);
        }
    }
}
