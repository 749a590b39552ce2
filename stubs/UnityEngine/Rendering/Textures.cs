// Stand-in for the Unity engine (UnityEngine): textures with real pixels, render targets, the screen buffer, Graphics and GL.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Keeps textures, render targets and the screen as CPU pixel grids that cameras,
    /// Graphics.DrawTexture, GL.Clear and ReadPixels write and read directly; the TextureFormat
    /// value is only stored, and every texture holds full Color pixels whatever its format.
    /// </summary>
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    public enum FilterMode { Point, Bilinear, Trilinear }

    /// <summary>A pixel grid (row-major, y up); a whole-grid fill stays one colour until a pixel is needed.</summary>
    internal sealed class Pix
    {
        public readonly int w, h;
        private Color[] c;
        private Color fill;

        public Pix(int w, int h) { this.w = Math.Max(w, 0); this.h = Math.Max(h, 0); }

        public Color[] C
        {
            get
            {
                if (c == null) { c = new Color[w * h]; Array.Fill(c, fill); }
                return c;
            }
        }

        public void Fill(Color f) { c = null; fill = f; }
        public Color Get(int x, int y) { return c == null ? fill : c[x + y * w]; }
        public bool In(int x, int y) { return x >= 0 && y >= 0 && x < w && y < h; }
    }

    public class Texture : Object
    {
        [NonSerialized] internal Pix pix = new Pix(0, 0);
        public FilterMode filterMode = FilterMode.Bilinear;
        public virtual int width { get { return pix.w; } }
        public virtual int height { get { return pix.h; } }

        /// <summary>Samples at normalized (u, v): nearest for Point, else bilinear; clamped at the edges.</summary>
        internal Color Sample(float u, float v)
        {
            float fx = u * pix.w - 0.5f, fy = v * pix.h - 0.5f;
            if (filterMode == FilterMode.Point) return At(Mathf.RoundToInt(fx), Mathf.RoundToInt(fy));
            int x = Mathf.FloorToInt(fx), y = Mathf.FloorToInt(fy);
            float tx = fx - x, ty = fy - y;
            return Color.Lerp(Color.Lerp(At(x, y), At(x + 1, y), tx), Color.Lerp(At(x, y + 1), At(x + 1, y + 1), tx), ty);
        }

        internal Color At(int x, int y)
        {
            return pix.Get(Mathf.Clamp(x, 0, pix.w - 1), Mathf.Clamp(y, 0, pix.h - 1));
        }
    }

    public class Texture2D : Texture
    {
        public TextureFormat format;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            pix = new Pix(width, height);
            format = textureFormat;
        }

        /// <summary>Outside the texture the coordinates clamp to the edge.</summary>
        public Color GetPixel(int x, int y)
        {
            return pix.w == 0 || pix.h == 0 ? Color.clear : At(x, y);
        }

        /// <summary>Out of range: ignored.</summary>
        public void SetPixel(int x, int y, Color color)
        {
            if (pix.In(x, y)) pix.C[x + y * pix.w] = color;
        }

        public Color[] GetPixels() { return (Color[])pix.C.Clone(); }

        public void SetPixels(Color[] colors)
        {
            if (colors.Length != pix.C.Length) throw new ArgumentException("Array size must be at least width*height");
            Array.Copy(colors, pix.C, colors.Length);
        }

        public Color32[] GetPixels32() { return Array.ConvertAll(pix.C, c => (Color32)c); }

        public void SetPixels32(Color32[] colors) { SetPixels(Array.ConvertAll(colors, c => (Color)c)); }

        /// <summary>Copies the source rect of RenderTexture.active (or the screen) to (destX, destY); pixels with no source stay.</summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
            Pix s = Graphics.Target;
            int x0 = (int)source.x, y0 = (int)source.y, w = (int)source.width, h = (int)source.height;
            Color[] d = pix.C;
            for (int j = 0; j < h; j++)
                for (int i = 0; i < w; i++)
                    if (s.In(x0 + i, y0 + j) && pix.In(destX + i, destY + j)) d[destX + i + (destY + j) * pix.w] = s.Get(x0 + i, y0 + j);
        }

        /// <summary>
        /// Does nothing here: in Unity, Apply uploads the pixels set on the CPU to the GPU, while
        /// in this stub SetPixel and SetPixels are seen by sampling at once.
        /// </summary>
        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { }

        public bool Resize(int width, int height)
        {
            pix = new Pix(width, height);
            return true;
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active;
        public int depth;

        public RenderTexture(int width, int height, int depth)
        {
            pix = new Pix(width, height);
            this.depth = depth;
        }
    }

    public static class Screen
    {
        private static int w = 1080, h = 1920;
        private static Pix buffer;
        public static int width { get { return w; } }
        public static int height { get { return h; } }

        /// <summary>
        /// The fullscreen flag is ignored here; in Unity it switches fullscreen mode.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            w = width;
            h = height;
            buffer = null;
        }

        /// <summary>The screen's pixel buffer (what the cameras drew this frame).</summary>
        internal static Pix Buffer { get { return buffer ?? (buffer = new Pix(w, h)); } }
    }

    public static class Graphics
    {
        internal static Pix Target { get { return RenderTexture.active != null ? RenderTexture.active.pix : Screen.Buffer; } }

        public static void SetRenderTarget(RenderTexture rt) { RenderTexture.active = rt; }

        /// <summary>Scales the texture into the rect (GL.LoadPixelMatrix coordinates; the texture's top row at rect.y) of the active target.</summary>
        public static void DrawTexture(Rect screenRect, Texture texture)
        {
            Pix t = Target;
            Color[] d = t.C;
            float l = GL.left, r = GL.right, b = GL.bottom, tp = GL.top;
            if (!GL.custom) { l = 0; r = t.w; b = 0; tp = t.h; }
            for (int py = 0; py < t.h; py++)
            {
                float y = b + (py + 0.5f) / t.h * (tp - b), v = 1 - (y - screenRect.y) / screenRect.height;
                if (v <= 0 || v > 1) continue;
                for (int px = 0; px < t.w; px++)
                {
                    float x = l + (px + 0.5f) / t.w * (r - l), u = (x - screenRect.x) / screenRect.width;
                    if (u >= 0 && u < 1) d[px + py * t.w] = texture.Sample(u, v);
                }
            }
        }
    }

    public static class GL
    {
        internal static float left, right, bottom, top;
        internal static bool custom;

        /// <summary>Maps (left..right, bottom..top) onto the target's pixels.</summary>
        public static void LoadPixelMatrix(float left, float right, float bottom, float top)
        {
            GL.left = left;
            GL.right = right;
            GL.bottom = bottom;
            GL.top = top;
            custom = true;
        }

        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor, float depth = 1f)
        {
            if (clearColor) Graphics.Target.Fill(backgroundColor);
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }

        /// <summary>
        /// The pivot is stored as given; in Unity, Sprite.Create takes a normalized pivot but the
        /// pivot property returns it in pixels.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            return new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit };
        }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Always returns a new Shader with that name; Unity's Shader.Find returns null for a
        /// shader it cannot find.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        public Shader shader;
        public Color color = Color.white;
        public Texture mainTexture;
        private Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();

        public Material(Shader shader) { this.shader = shader; }

        public Material(Material source)
        {
            shader = source.shader;
            color = source.color;
            mainTexture = source.mainTexture;
            offsets = new Dictionary<string, Vector2>(source.offsets);
            name = source.name;
        }

        public void SetTextureOffset(string name, Vector2 value) { offsets[name] = value; }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public int[] triangles = new int[0];
        public Vector2[] uv = new Vector2[0];
        public Color32[] colors32 = new Color32[0];
    }
}
