// Stand-in for UnityEngine.Rigidbody and ForceMode (engine 3D physics): keeps angular velocity; there is no 3D simulation.
using System;

namespace UnityEngine
{
    public enum ForceMode { Acceleration = 5 }

    /// <summary>A 3D body: AddRelativeTorque with Acceleration changes angularVelocity at once (local axis, per fixed step), capped by maxAngularVelocity.</summary>
    public class Rigidbody : Component
    {
        float m_MaxAngularVelocity = 7f;
        [NonSerialized] Vector3 m_AngularVelocity;

        public Vector3 angularVelocity { get { return m_AngularVelocity; } set { m_AngularVelocity = value; } }
        public float maxAngularVelocity { get { return m_MaxAngularVelocity; } set { m_MaxAngularVelocity = value; } }

        public void AddRelativeTorque(Vector3 torque, ForceMode mode)
        {
            Vector3 w = m_AngularVelocity + transform.rotation * torque * Time.fixedDeltaTime;
            float m = w.magnitude;
            m_AngularVelocity = m > m_MaxAngularVelocity && m > 0f ? w * (m_MaxAngularVelocity / m) : w;
        }
    }
}
