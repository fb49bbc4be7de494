// Stand-in for UnityEngine.Rect (engine math type): axis-aligned 2D rectangle from a position (min corner) and a size.
using System.Globalization;

namespace UnityEngine
{
    /// <summary>2D rectangle; Contains includes the min edges and excludes the max edges.</summary>
    public struct Rect
    {
        Vector2 m_Position;
        Vector2 m_Size;

        public Rect(Vector2 position, Vector2 size) { m_Position = position; m_Size = size; }

        public Vector2 position { get { return m_Position; } set { m_Position = value; } }
        public Vector2 size { get { return m_Size; } set { m_Size = value; } }
        public Vector2 center
        {
            get { return new Vector2(m_Position.x + m_Size.x * 0.5f, m_Position.y + m_Size.y * 0.5f); }
            set { m_Position = new Vector2(value.x - m_Size.x * 0.5f, value.y - m_Size.y * 0.5f); }
        }

        public bool Contains(Vector2 point)
        {
            return point.x >= m_Position.x && point.x < m_Position.x + m_Size.x
                && point.y >= m_Position.y && point.y < m_Position.y + m_Size.y;
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", m_Position.x, m_Position.y, m_Size.x, m_Size.y);
        }
    }
}
