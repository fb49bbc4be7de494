// Stand-in for UnityEngine.RaycastHit2D (engine 2D physics): one result of a 2D ray, line or box cast.
namespace UnityEngine
{
    /// <summary>A cast hit; the default value (collider null) is no hit.</summary>
    public struct RaycastHit2D
    {
        internal Collider2D m_Collider;
        internal Vector2 m_Point, m_Normal;
        internal float m_Distance;

        public Collider2D collider { get { return m_Collider; } }
        public Vector2 point { get { return m_Point; } set { m_Point = value; } }
        public Vector2 normal { get { return m_Normal; } set { m_Normal = value; } }

        /// <summary>The hit collider's body transform, else the collider's own.</summary>
        public Transform transform
        {
            get
            {
                if (m_Collider == null) return null;
                Rigidbody2D b = m_Collider.Body;
                return b != null ? b.transform : m_Collider.transform;
            }
        }
    }
}
