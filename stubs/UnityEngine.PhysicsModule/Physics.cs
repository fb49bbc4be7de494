// Stand-in for UnityEngine.Physics and RaycastHit (engine 3D physics): no 3D colliders exist, so every 3D ray misses (Ray is in UnityEngine.Rendering/).
namespace UnityEngine
{
    /// <summary>A 3D hit; blittable (it is kept in unmanaged buffers), so it holds no object and transform is null. Distance 0 is no hit.</summary>
    public struct RaycastHit
    {
        internal Vector3 m_Normal;
        internal float m_Distance;

        public float distance { get { return m_Distance; } set { m_Distance = value; } }
        public Vector3 normal { get { return m_Normal; } set { m_Normal = value; } }
        public Transform transform { get { return null; } }
    }

    /// <summary>3D queries: there are no 3D colliders, so nothing is hit.</summary>
    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = default(RaycastHit);
            return false;
        }
    }
}
