// Stand-in for UnityEngine.Ray (engine math type): an origin and a unit direction (Camera.ScreenPointToRay -> Physics.Raycast).
namespace UnityEngine
{
    /// <summary>A half-line; the direction is normalized.</summary>
    public struct Ray
    {
        Vector3 m_Origin;
        Vector3 m_Direction;

        public Ray(Vector3 origin, Vector3 direction) { m_Origin = origin; m_Direction = direction.normalized; }
    }
}
