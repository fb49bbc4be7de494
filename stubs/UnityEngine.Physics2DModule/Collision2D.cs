// Stand-in for UnityEngine.Collision2D (engine 2D physics): what OnCollisionEnter2D/Stay2D/Exit2D receive.
namespace UnityEngine
{
    /// <summary>A collision seen from the receiver: contacts' normals point toward the receiver.</summary>
    public class Collision2D
    {
        internal ContactPoint2D[] m_Contacts;

        public ContactPoint2D[] contacts { get { return m_Contacts; } }
    }
}
