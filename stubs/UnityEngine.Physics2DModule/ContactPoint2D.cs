// Stand-in for UnityEngine.ContactPoint2D (engine 2D physics): one contact of the last fixed step.
namespace UnityEngine
{
    /// <summary>A contact seen from the receiving body: collider is the other one, normal points toward the receiver.</summary>
    public struct ContactPoint2D
    {
        internal Vector2 m_Point, m_Normal;
        internal Collider2D m_Collider, m_OtherCollider;
        internal Rigidbody2D m_Rigidbody;

        public Vector2 normal { get { return m_Normal; } }
    }
}
