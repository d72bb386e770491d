// Stand-in of Unity's Texture2D: real pixels in memory (row 0 at the bottom, as in Unity); PNG/JPG through StbImageSharp and StbImageWriteSharp.
using System;
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
    public sealed class Texture2D : Texture
    {
        static Texture2D s_White;
        Color32[] m_Pixels;

        internal Texture2D() : this(8, 8) { }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            format = textureFormat;
            Init(width, height);
        }

        public TextureFormat format { get; private set; }

        public static Texture2D whiteTexture
        {
            get
            {
                if (s_White == null)
                {
                    s_White = new Texture2D(4, 4);
                    s_White.SetPixels32(Array.ConvertAll(new Color32[16], c => new Color32(255, 255, 255, 255)));
                }
                return s_White;
            }
        }

        void Init(int width, int height)
        {
            m_Width = Math.Max(0, width);
            m_Height = Math.Max(0, height);
            m_Pixels = new Color32[m_Width * m_Height];
            Color32 blank = Fix(new Color32(0, 0, 0, 0));
            Array.Fill(m_Pixels, blank);
        }

        Color32 Fix(Color32 c)
        {
            if (format == TextureFormat.RGB24)
            {
                c.a = 255;
            }
            return c;
        }

        /// <summary>
        /// Always wraps out-of-range coordinates and ignores any wrap mode; Unity clamps or repeats
        /// them according to the texture's wrapMode.
        /// </summary>
        public Color GetPixel(int x, int y)
        {
            if (m_Pixels.Length == 0)
            {
                return Color.clear;
            }
            x = ((x % m_Width) + m_Width) % m_Width;
            y = ((y % m_Height) + m_Height) % m_Height;
            return m_Pixels[y * m_Width + x];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < m_Width && y < m_Height)
            {
                m_Pixels[y * m_Width + x] = Fix(color);
            }
        }

        public Color32[] GetPixels32() { return (Color32[])m_Pixels.Clone(); }

        public void SetPixels32(Color32[] colors)
        {
            for (int i = 0; i < Math.Min(colors.Length, m_Pixels.Length); i++)
            {
                m_Pixels[i] = Fix(colors[i]);
            }
        }

        /// <summary>
        /// This does nothing, and makeNoLongerReadable is ignored, so the pixels stay readable.
        /// Unity uploads the changes here and frees the readable copy when that flag is true.
        /// </summary>
        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { }

        public void ReadPixels(Rect source, int destX, int destY) { ReadPixels(source, destX, destY, true); }

        /// <summary>
        /// This writes transparent black, or opaque black for RGB24, over the in-bounds area. Unity
        /// instead copies the pixels from the active render target or the screen.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
            RenderTexture rt = RenderTexture.active;
            int sw = rt != null ? rt.width : Screen.width, sh = rt != null ? rt.height : Screen.height;
            int sx = (int)source.x, sy = (int)source.y;
            Color32 blank = Fix(new Color32(0, 0, 0, 0));
            for (int j = 0; j < (int)source.height; j++)
            {
                for (int i = 0; i < (int)source.width; i++)
                {
                    int x = destX + i, y = destY + j;
                    if (sx + i >= 0 && sy + j >= 0 && sx + i < sw && sy + j < sh && x >= 0 && y >= 0 && x < m_Width && y < m_Height)
                    {
                        m_Pixels[y * m_Width + x] = blank;
                    }
                }
            }
        }

        public bool LoadImage(byte[] data)
        {
            ImageResult img;
            try
            {
                img = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
            }
            catch (Exception)
            {
                return false;
            }
            if (img == null || img.Data == null)
            {
                return false;
            }
            // Every decoded image becomes RGBA32 here, whereas Unity loads a JPG as RGB24.
            format = TextureFormat.RGBA32;
            Init(img.Width, img.Height);
            for (int y = 0; y < m_Height; y++)
            {
                for (int x = 0; x < m_Width; x++)
                {
                    int s = ((m_Height - 1 - y) * m_Width + x) * 4;
                    m_Pixels[y * m_Width + x] = new Color32(img.Data[s], img.Data[s + 1], img.Data[s + 2], img.Data[s + 3]);
                }
            }
            return true;
        }

        byte[] TopDown(int comps)
        {
            byte[] d = new byte[m_Pixels.Length * comps];
            for (int y = 0; y < m_Height; y++)
            {
                for (int x = 0; x < m_Width; x++)
                {
                    Color32 c = m_Pixels[y * m_Width + x];
                    int o = ((m_Height - 1 - y) * m_Width + x) * comps;
                    d[o] = c.r;
                    d[o + 1] = c.g;
                    d[o + 2] = c.b;
                    if (comps == 4)
                    {
                        d[o + 3] = c.a;
                    }
                }
            }
            return d;
        }

        public byte[] EncodeToPNG()
        {
            if (m_Pixels.Length == 0)
            {
                return new byte[0];
            }
            bool rgb = format == TextureFormat.RGB24;
            using var ms = new MemoryStream();
            new ImageWriter().WritePng(TopDown(rgb ? 3 : 4), m_Width, m_Height,
                rgb ? StbImageWriteSharp.ColorComponents.RedGreenBlue : StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms);
            return ms.ToArray();
        }

        public byte[] EncodeToJPG() { return EncodeToJPG(75); }

        public byte[] EncodeToJPG(int quality)
        {
            if (m_Pixels.Length == 0)
            {
                return new byte[0];
            }
            using var ms = new MemoryStream();
            new ImageWriter().WriteJpg(TopDown(3), m_Width, m_Height, StbImageWriteSharp.ColorComponents.RedGreenBlue, ms, Mathf.Clamp(quality, 1, 100));
            return ms.ToArray();
        }
    }
}
