// Stand-in for UnityEngine.Rigidbody2D (engine 2D physics): a body moved by the 2D step; velocity, forces and contacts are runtime state.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Moves its transform (and so every collider below it) each fixed step: a dynamic body by gravity,
    /// forces and drag and is stopped by solid colliders; a kinematic one by its velocity only.
    /// </summary>
    public class Rigidbody2D : Component
    {
        float m_Mass = 1f;
        float m_Drag;
        float m_AngularDrag = 0.05f;
        float m_GravityScale = 1f;
        internal RigidbodyType2D m_BodyType = RigidbodyType2D.Dynamic;
        internal bool m_Simulated = true;
        RigidbodyInterpolation2D m_Interpolation;
        [NonSerialized] internal Vector2 m_Velocity, m_Force, m_StepMove;
        [NonSerialized] internal float m_AngularVelocity, m_Torque;
        [NonSerialized] internal readonly List<ContactPoint2D> m_Contacts = new List<ContactPoint2D>();
        [NonSerialized] internal readonly List<Collider2D> m_Touching = new List<Collider2D>();

        public Vector2 velocity { get { return m_Velocity; } set { m_Velocity = value; } }
        public float angularVelocity { get { return m_AngularVelocity; } set { m_AngularVelocity = value; } }
        public float mass { get { return m_Mass; } set { m_Mass = Math.Max(value, 0.0001f); } }
        public float drag { get { return m_Drag; } set { m_Drag = Math.Max(value, 0f); } }
        public float angularDrag { get { return m_AngularDrag; } set { m_AngularDrag = Math.Max(value, 0f); } }
        public float gravityScale { get { return m_GravityScale; } set { m_GravityScale = value; } }
        public RigidbodyType2D bodyType { get { return m_BodyType; } set { m_BodyType = value; } }
        public bool isKinematic { get { return m_BodyType == RigidbodyType2D.Kinematic; } set { m_BodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; } }
        public bool simulated { get { return m_Simulated; } set { m_Simulated = value; } }
        public RigidbodyInterpolation2D interpolation { get { return m_Interpolation; } set { m_Interpolation = value; } }

        /// <summary>Adds to the force applied over the next fixed step (dynamic bodies only).</summary>
        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (m_BodyType == RigidbodyType2D.Dynamic) m_Force += force;
        }

        public void AddTorque(float torque)
        {
            if (m_BodyType == RigidbodyType2D.Dynamic) m_Torque += torque;
        }

        /// <summary>The last step's solid contacts that pass the filter (normals point toward this body).</summary>
        public int GetContacts(ContactFilter2D contactFilter, ContactPoint2D[] contacts)
        {
            int n = 0;
            foreach (ContactPoint2D cp in m_Contacts)
            {
                if (n >= contacts.Length) break;
                if (contactFilter.Accepts(cp.m_Collider) && contactFilter.AcceptsNormal(cp.m_Normal)) contacts[n++] = cp;
            }
            return n;
        }

        /// <summary>The colliders touching this body's colliders in the last step, triggers included.</summary>
        public int GetContacts(Collider2D[] colliders)
        {
            int n = 0;
            foreach (Collider2D c in m_Touching)
            {
                if (n >= colliders.Length) break;
                bool seen = false;
                for (int i = 0; i < n && !seen; i++) seen = ReferenceEquals(colliders[i], c);
                if (!seen) colliders[n++] = c;
            }
            return n;
        }

        internal override void EngineAwake() { Physics2D.Register(this); }
    }
}
