// Stand-in for UnityEngine.Collider2D (engine 2D physics): an axis-aligned box in the 2D world, owned by the nearest Rigidbody2D above it.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Base 2D collider. Its world box is centred on transform.position + offset * lossyScale and sized
    /// by the shape's size * |lossyScale|; rotation is ignored. A disabled collider takes no part.
    /// </summary>
    public class Collider2D : Behaviour
    {
        Vector2 m_Offset;
        bool m_IsTrigger;
        [NonSerialized] internal int m_Serial;

        public Vector2 offset { get { return m_Offset; } set { m_Offset = value; } }
        public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }

        public Bounds bounds
        {
            get
            {
                GetBox(out Vector2 lo, out Vector2 hi);
                Vector2 c = (lo + hi) * 0.5f;
                return new Bounds(new Vector3(c.x, c.y, transform.position.z), hi - lo);
            }
        }

        /// <summary>True when the point lies in or on the box of this live collider.</summary>
        public bool OverlapPoint(Vector2 point)
        {
            if (!Physics2D.Live(this, out _)) return false;
            GetBox(out Vector2 lo, out Vector2 hi);
            return point.x >= lo.x && point.x <= hi.x && point.y >= lo.y && point.y <= hi.y;
        }

        /// <summary>The shape's world size for the given lossy scale.</summary>
        internal virtual Vector2 ScaledSize(Vector3 scale) { return Vector2.zero; }

        internal void GetBox(out Vector2 lo, out Vector2 hi)
        {
            Transform t = transform;
            Vector3 p = t.position, s = t.lossyScale;
            Vector2 c = new Vector2(p.x + m_Offset.x * s.x, p.y + m_Offset.y * s.y);
            Vector2 half = ScaledSize(s) * 0.5f;
            lo = c - half;
            hi = c + half;
        }

        /// <summary>The nearest Rigidbody2D on this object or a parent (null: a static collider).</summary>
        internal Rigidbody2D Body
        {
            get
            {
                for (Transform t = transform; t != null; t = t.m_Parent)
                    if (t.m_GameObject.GetComponentOf(typeof(Rigidbody2D)) is Rigidbody2D b) return b;
                return null;
            }
        }

        internal override void EngineAwake() { Physics2D.Register(this); }
    }
}
