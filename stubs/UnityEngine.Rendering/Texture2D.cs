// Stand-in for UnityEngine.Texture2D (engine): an image whose pixels are kept in memory; nothing is uploaded.
using System;

namespace UnityEngine
{
    /// <summary>A width x height pixel array (row 0 at the bottom).</summary>
    public class Texture2D : Texture
    {
        internal readonly Color[] m_Pixels;

        public Texture2D(int width, int height) : base(width, height) { m_Pixels = new Color[Math.Max(0, width) * Math.Max(0, height)]; }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height) { }

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < width && y < height) m_Pixels[y * width + x] = color;
        }

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            if (x < 0 || y < 0 || x + blockWidth > width || y + blockHeight > height || colors.Length < blockWidth * blockHeight)
                throw new ArgumentException("Texture2D.SetPixels: block does not fit the texture or the colors array is too small");
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                    m_Pixels[(y + j) * width + x + i] = colors[j * blockWidth + i];
        }

        public void Apply() { }
    }
}
