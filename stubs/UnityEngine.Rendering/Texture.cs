// Stand-in for UnityEngine.Texture (engine): size and sampling settings of an image, held as set.
namespace UnityEngine
{
    /// <summary>Base of the texture types.</summary>
    public class Texture : Object
    {
        int m_Width;
        int m_Height;

        internal Texture(int width, int height) { m_Width = width; m_Height = height; }

        public int width { get { return m_Width; } set { m_Width = value; } }
        public int height { get { return m_Height; } set { m_Height = value; } }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }
    }
}
