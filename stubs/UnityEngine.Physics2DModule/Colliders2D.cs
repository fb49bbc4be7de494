// Stand-in for UnityEngine.BoxCollider2D, CapsuleCollider2D and CircleCollider2D (engine 2D physics): shapes kept as their bounding boxes.
using System;

namespace UnityEngine
{
    /// <summary>A box of the given size.</summary>
    public class BoxCollider2D : Collider2D
    {
        Vector2 m_Size = new Vector2(1f, 1f);

        public Vector2 size { get { return m_Size; } set { m_Size = value; } }

        internal override Vector2 ScaledSize(Vector3 s) { return new Vector2(Math.Abs(m_Size.x * s.x), Math.Abs(m_Size.y * s.y)); }
    }

    /// <summary>A capsule, treated as the box of its size.</summary>
    public class CapsuleCollider2D : Collider2D
    {
        Vector2 m_Size = new Vector2(0.5f, 1f);

        public Vector2 size { get { return m_Size; } set { m_Size = value; } }

        internal override Vector2 ScaledSize(Vector3 s) { return new Vector2(Math.Abs(m_Size.x * s.x), Math.Abs(m_Size.y * s.y)); }
    }

    /// <summary>A circle of radius 0.5, treated as its bounding square.</summary>
    public class CircleCollider2D : Collider2D
    {
        const float Radius = 0.5f;

        internal override Vector2 ScaledSize(Vector3 s)
        {
            float d = 2f * Radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
            return new Vector2(d, d);
        }
    }
}
