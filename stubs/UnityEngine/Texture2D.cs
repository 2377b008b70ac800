// Stand-in for Unity's textures: Texture2D keeps its pixels (stored only once written; blank is transparent),
// PNG/JPG decoding and PNG/JPG encoding hand on to StbImageSharp and StbImageWriteSharp; RenderTexture and MovieTexture hold data only.
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
    public class Texture : Object
    {
        public FilterMode filterMode = FilterMode.Bilinear;
        public virtual int width { get { return 0; } }
        public virtual int height { get { return 0; } }
    }

    public class Texture2D : Texture
    {
        private int m_Width;
        private int m_Height;
        private Color32[] m_Pixels;

        public Texture2D(int width, int height) { m_Width = width; m_Height = height; }
        /// <summary>
        /// Format and mip chain are ignored and pixels are always kept as Color32; in Unity the
        /// format decides which channels are stored and at what precision.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }

        public override int width { get { return m_Width; } }
        public override int height { get { return m_Height; } }

        private Color32[] Pixels()
        {
            if (m_Pixels == null) m_Pixels = new Color32[m_Width * m_Height];
            return m_Pixels;
        }

        public Color GetPixel(int x, int y)
        {
            if (m_Pixels == null || m_Width == 0 || m_Height == 0) return new Color(0f, 0f, 0f, 0f);
            // Out-of-range coordinates are always clamped to the edge here; Unity follows the
            // texture's wrap mode, which repeats them under its default Repeat mode.
            x = Mathf.Clamp(x, 0, m_Width - 1);
            y = Mathf.Clamp(y, 0, m_Height - 1);
            return m_Pixels[y * m_Width + x];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= m_Width || y >= m_Height) return;
            Pixels()[y * m_Width + x] = color;
        }

        public Color[] GetPixels() { return GetPixels(0, 0, m_Width, m_Height); }
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            Color[] result = new Color[blockWidth * blockHeight];
            if (m_Pixels == null) return result;
            for (int j = 0; j < blockHeight; j++)
            {
                for (int i = 0; i < blockWidth; i++) result[j * blockWidth + i] = m_Pixels[(y + j) * m_Width + x + i];
            }
            return result;
        }

        public Color32[] GetPixels32() { return (Color32[])Pixels().Clone(); }

        public void SetPixels(Color[] colors) { SetPixels(0, 0, m_Width, m_Height, colors); }
        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            Color32[] pixels = Pixels();
            for (int j = 0; j < blockHeight; j++)
            {
                for (int i = 0; i < blockWidth; i++) pixels[(y + j) * m_Width + x + i] = colors[j * blockWidth + i];
            }
        }

        public void SetPixels32(Color32[] colors)
        {
            m_Pixels = (Color32[])colors.Clone();
        }

        // Uploading to the graphics card and compressing do nothing to the pixels here.
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public void Compress(bool highQuality) { }

        // Nothing is rendered here, so what is read from the screen or a render texture is black.
        public void ReadPixels(Rect source, int destX, int destY)
        {
            Color black = Color.black;
            for (int j = 0; j < (int)source.height; j++)
            {
                for (int i = 0; i < (int)source.width; i++) SetPixel(destX + i, destY + j, black);
            }
        }

        public bool LoadImage(byte[] data)
        {
            ImageResult image;
            try
            {
                image = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
            }
            catch (System.Exception)
            {
                return false;
            }
            m_Width = image.Width;
            m_Height = image.Height;
            m_Pixels = new Color32[m_Width * m_Height];
            // Image rows run top to bottom; Unity's run bottom to top.
            for (int y = 0; y < m_Height; y++)
            {
                for (int x = 0; x < m_Width; x++)
                {
                    int src = ((m_Height - 1 - y) * m_Width + x) * 4;
                    m_Pixels[y * m_Width + x] = new Color32(image.Data[src], image.Data[src + 1], image.Data[src + 2], image.Data[src + 3]);
                }
            }
            return true;
        }

        public byte[] EncodeToPNG()
        {
            byte[] data = new byte[m_Width * m_Height * 4];
            if (m_Pixels != null)
            {
                for (int y = 0; y < m_Height; y++)
                {
                    for (int x = 0; x < m_Width; x++)
                    {
                        Color32 c = m_Pixels[y * m_Width + x];
                        int dst = ((m_Height - 1 - y) * m_Width + x) * 4;
                        data[dst] = c.r; data[dst + 1] = c.g; data[dst + 2] = c.b; data[dst + 3] = c.a;
                    }
                }
            }
            using (MemoryStream stream = new MemoryStream())
            {
                new ImageWriter().WritePng(data, m_Width, m_Height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
                return stream.ToArray();
            }
        }

        // JPG has no alpha: the colour is kept, transparency is dropped; quality 75 as Unity's default.
        public byte[] EncodeToJPG()
        {
            byte[] data = new byte[m_Width * m_Height * 3];
            if (m_Pixels != null)
            {
                for (int y = 0; y < m_Height; y++)
                {
                    for (int x = 0; x < m_Width; x++)
                    {
                        Color32 c = m_Pixels[y * m_Width + x];
                        int dst = ((m_Height - 1 - y) * m_Width + x) * 3;
                        data[dst] = c.r; data[dst + 1] = c.g; data[dst + 2] = c.b;
                    }
                }
            }
            using (MemoryStream stream = new MemoryStream())
            {
                new ImageWriter().WriteJpg(data, m_Width, m_Height, StbImageWriteSharp.ColorComponents.RedGreenBlue, stream, 75);
                return stream.ToArray();
            }
        }
    }

    public class RenderTexture : Texture
    {
        private readonly int m_Width;
        private readonly int m_Height;

        public RenderTexture(int width, int height, int depth) { m_Width = width; m_Height = height; }

        public override int width { get { return m_Width; } }
        public override int height { get { return m_Height; } }

        public static RenderTexture active;
    }

    // A movie plays nothing here.
    public class MovieTexture : Texture
    {
        public bool loop;
        public bool isPlaying { get { return false; } }
        public void Play() { }
        public void Stop() { }
    }

    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
}
