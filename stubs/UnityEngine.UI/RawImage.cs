// Stand-in for UnityEngine.UI.RawImage (engine UI): shows a texture, held as set.
namespace UnityEngine.UI
{
    /// <summary>A UI texture.</summary>
    public class RawImage : MaskableGraphic
    {
        Texture m_Texture;

        public Texture texture { get { return m_Texture; } set { m_Texture = value; } }
    }
}
