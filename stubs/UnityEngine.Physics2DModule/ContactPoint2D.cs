// Stand-in for UnityEngine.ContactPoint2D (engine 2D physics): one contact of the last fixed step.
namespace UnityEngine
{
    /// <summary>A contact seen from the receiving body: m_Collider is the other one, normal points toward the receiver.</summary>
    public struct ContactPoint2D
    {
        internal Vector2 m_Normal;
        internal Collider2D m_Collider;

        public Vector2 normal { get { return m_Normal; } }
    }
}
