// Stand-in for UnityEngine.Collision2D (engine 2D physics): what OnCollisionEnter2D/Stay2D/Exit2D receive.
namespace UnityEngine
{
    /// <summary>A collision seen from the receiver: collider is the other collider, contacts' normals point toward the receiver.</summary>
    public class Collision2D
    {
        internal Collider2D m_Collider, m_OtherCollider;
        internal Rigidbody2D m_Rigidbody;
        internal ContactPoint2D[] m_Contacts;
        internal Vector2 m_RelativeVelocity;

        public Collider2D collider { get { return m_Collider; } }
        /// <summary>The other body's object, or the other collider's when it has no body.</summary>
        public GameObject gameObject { get { return m_Rigidbody != null ? m_Rigidbody.m_GameObject : m_Collider?.m_GameObject; } }
        public ContactPoint2D[] contacts { get { return m_Contacts; } }
    }
}
