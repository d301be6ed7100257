// Stand-ins for Unity's art assets: textures keep their pixels in memory (Blit/ReadPixels copy them; LoadImage reads
// a PNG's size only, its pixels stay blank), sprites, materials and shaders hold what is set on them. Nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Keeps each texture as a flat row-major Color array indexed y * width + x, shared by Sample,
    /// SetPixel, ReadPixels and Blit; resizing and the width or height setters replace it with a
    /// blank array.
    /// </summary>
    public class Texture : Object
    {
        int w = 1, h = 1;
        internal Color[] pixels = new Color[1];
        public int width { get => w; set { w = value; pixels = new Color[w * h]; } }
        public int height { get => h; set { h = value; pixels = new Color[w * h]; } }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        internal void Resize(int width, int height) { w = Math.Max(1, width); h = Math.Max(1, height); pixels = new Color[w * h]; }
        internal Color Sample(float u, float v) =>
            pixels[Math.Min(h - 1, Math.Max(0, (int)(v * h))) * w + Math.Min(w - 1, Math.Max(0, (int)(u * w)))];
    }

    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, Default = 7 }
    public enum RenderTextureReadWrite { Default = 0, Linear = 1, sRGB = 2 }

    public class Texture2D : Texture
    {
        internal Texture2D() { }   // a placeholder texture
        public Texture2D(int width, int height) { Resize(width, height); }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain, bool linear) : this(width, height) { }
        public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = c; }
        public Color[] GetPixels() => (Color[])pixels.Clone();
        /// <summary>
        /// Unity uploads the pixels to the GPU here; this stub does nothing.
        /// </summary>
        public void Apply() { }

        // the size from the PNG header; the picture itself is not decoded
        public bool LoadImage(byte[] data)
        {
            // Unity's LoadImage also decodes JPG data; here only PNG data gives true.
            if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
            int W = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19], H = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
            Resize(W, H);
            return true;
        }

        public void ReadPixels(Rect source, int destX, int destY)
        {
            RenderTexture from = RenderTexture.active;
            if (from == null) return;
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                {
                    int sx = (int)source.x + x, sy = (int)source.y + y;
                    if (sx < from.width && sy < from.height) SetPixel(destX + x, destY + y, from.pixels[sy * from.width + sx]);
                }
        }
    }

    public class RenderTexture : Texture
    {
        internal RenderTexture() { }
        public RenderTexture(int width, int height, int depth) { Resize(width, height); }
        public static RenderTexture active { get; set; }
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format, RenderTextureReadWrite readWrite) =>
            new RenderTexture(width, height, depthBuffer);
        public static void ReleaseTemporary(RenderTexture temp) { temp.destroyed = true; }
        public void Release() => pixels = new Color[width * height];
    }

    public static class Graphics
    {
        // copies the source's pixels onto the destination, scaled to its size
        public static void Blit(Texture source, RenderTexture dest)
        {
            for (int y = 0; y < dest.height; y++)
                for (int x = 0; x < dest.width; x++)
                    dest.pixels[y * dest.width + x] = source.Sample((x + 0.5f) / dest.width, (y + 0.5f) / dest.height);
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public Sprite() { texture = new Texture2D(1, 1); rect = new Rect(0, 0, 1, 1); }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) =>
            new Sprite { texture = texture, rect = rect, pivot = pivot };
    }

    public class Shader : Object
    {
        /// <summary>
        /// Unity returns null for an unknown shader name; this stub always makes a new Shader.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        public Shader shader { get; set; }
        public Color color { get; set; } = Color.white;
        public Material(Shader shader) { this.shader = shader; }
        internal Material() { }
        public void SetTexture(string name, Texture value) => textures[name] = value;
        public void SetFloat(string name, float value) => floats[name] = value;
    }

    public class AudioClip : Object { }
}
