// Stand-in for UnityEngine.SpriteRenderer (engine): sprite, tint and flip held as set; bounds from the sprite.
namespace UnityEngine
{
    /// <summary>Renderer of one sprite.</summary>
    public class SpriteRenderer : Renderer
    {
        Sprite m_Sprite;
        Color m_Color = Color.white;
        bool m_FlipX;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public Color color { get { return m_Color; } set { m_Color = value; } }
        public bool flipX { get { return m_FlipX; } set { m_FlipX = value; } }

        internal override Bounds LocalBounds()
        {
            if (m_Sprite == null) return new Bounds();
            Bounds b = m_Sprite.m_Bounds;
            if (m_FlipX) b.center = new Vector3(-b.center.x, b.center.y, b.center.z);
            return b;
        }
    }
}
