// Stand-in for UnityEngine.Sprite (engine): a placeholder image region; only its size in world units matters.
namespace UnityEngine
{
    /// <summary>A sprite; a new Sprite() is the empty placeholder, Create gives one a size.</summary>
    public class Sprite : Object
    {
        internal Bounds m_Bounds;
        float m_PixelsPerUnit = 100f;

        public float pixelsPerUnit { get { return m_PixelsPerUnit; } }

        /// <summary>Host entry: a sprite cut from a texture, rect in pixels, pivot in 0..1 of the rect.</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            float ppu = pixelsPerUnit > 0 ? pixelsPerUnit : 100f;
            Vector2 size = rect.size / ppu;
            Vector2 center = new Vector2((0.5f - pivot.x) * size.x, (0.5f - pivot.y) * size.y);
            return new Sprite { m_Bounds = new Bounds(center, size), m_PixelsPerUnit = ppu, name = texture != null ? texture.name : "" };
        }
    }
}
