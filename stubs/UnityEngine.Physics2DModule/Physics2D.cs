// Stand-in for UnityEngine.Physics2D (engine 2D physics): query settings, the layer collision matrix, and ray, line and box casts against the colliders' boxes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Casts test every live collider's box (slab test), keep layers in the mask and triggers only when
    /// asked, skip boxes holding the origin unless queriesStartInColliders (then a hit at distance 0,
    /// normal against the cast), and return hits nearest first.
    /// </summary>
    public static partial class Physics2D
    {
        const float Inside = 1e-5f;
        static readonly List<RaycastHit2D> s_Hits = new List<RaycastHit2D>();
        static readonly int[] s_IgnoreMask = new int[32];

        public static bool queriesHitTriggers { get; set; } = true;
        public static bool queriesStartInColliders { get; set; } = true;

        /// <summary>Host setting (layer collision matrix): colliders on these layers neither collide nor trigger.</summary>
        public static void IgnoreLayerCollision(int layer1, int layer2)
        {
            s_IgnoreMask[layer1] |= 1 << layer2;
            s_IgnoreMask[layer2] |= 1 << layer1;
        }

        internal static bool LayersCollide(int a, int b) { return (s_IgnoreMask[a] & (1 << b)) == 0; }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            return First(Cast(origin, Vector2.zero, direction.normalized, distance, Legacy(layerMask)));
        }

        public static int Raycast(Vector2 origin, Vector2 direction, ContactFilter2D contactFilter, RaycastHit2D[] results, float distance)
        {
            return Copy(Cast(origin, Vector2.zero, direction.normalized, distance, contactFilter), results);
        }

        public static int RaycastNonAlloc(Vector2 origin, Vector2 direction, RaycastHit2D[] results, float distance, int layerMask)
        {
            return Copy(Cast(origin, Vector2.zero, direction.normalized, distance, Legacy(layerMask)), results);
        }

        public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask)
        {
            return First(Line(start, end, Legacy(layerMask)));
        }

        public static int Linecast(Vector2 start, Vector2 end, ContactFilter2D contactFilter, RaycastHit2D[] results)
        {
            return Copy(Line(start, end, contactFilter), results);
        }

        public static int LinecastNonAlloc(Vector2 start, Vector2 end, RaycastHit2D[] results, int layerMask)
        {
            return Copy(Line(start, end, Legacy(layerMask)), results);
        }

        /// <summary>Sweeps an axis-aligned box (angle ignored); point is on the hit collider's face.</summary>
        public static int BoxCast(Vector2 origin, Vector2 size, float angle, Vector2 direction, ContactFilter2D contactFilter, RaycastHit2D[] results, float distance = float.PositiveInfinity)
        {
            Vector2 half = new Vector2(Math.Abs(size.x), Math.Abs(size.y)) * 0.5f;
            return Copy(Cast(origin, half, direction.normalized, distance, contactFilter), results);
        }

        static ContactFilter2D Legacy(int layerMask)
        {
            return new ContactFilter2D { useTriggers = queriesHitTriggers, useLayerMask = true, layerMask = layerMask };
        }

        static List<RaycastHit2D> Line(Vector2 start, Vector2 end, ContactFilter2D filter)
        {
            Vector2 d = end - start;
            return Cast(start, Vector2.zero, d.normalized, d.magnitude, filter);
        }

        static RaycastHit2D First(List<RaycastHit2D> hits) { return hits.Count > 0 ? hits[0] : new RaycastHit2D(); }

        static int Copy(List<RaycastHit2D> hits, RaycastHit2D[] results)
        {
            int n = Math.Min(hits.Count, results.Length);
            for (int i = 0; i < n; i++) results[i] = hits[i];
            return n;
        }

        /// <summary>All hits of a box of half-size half (zero: a ray) moved from o along unit d for up to dist.</summary>
        static List<RaycastHit2D> Cast(Vector2 o, Vector2 half, Vector2 d, float dist, ContactFilter2D filter)
        {
            s_Hits.Clear();
            if (d.x == 0f && d.y == 0f || !(dist >= 0f)) return s_Hits;
            foreach (Collider2D c in s_Colliders)
            {
                if (!Live(c, out _) || !filter.Accepts(c)) continue;
                c.GetBox(out Vector2 clo, out Vector2 chi);
                Vector2 lo = clo - half, hi = chi + half;
                float t;
                Vector2 n, p;
                if (o.x > lo.x + Inside && o.x < hi.x - Inside && o.y > lo.y + Inside && o.y < hi.y - Inside)
                {
                    if (!queriesStartInColliders) continue;
                    t = 0f;
                    n = -d;
                    p = new Vector2(Mathf.Clamp(o.x, clo.x, chi.x), Mathf.Clamp(o.y, clo.y, chi.y));
                }
                else
                {
                    float tin = float.NegativeInfinity, tout = float.PositiveInfinity;
                    int axis = -1;
                    if (!Slab(o.x, d.x, lo.x, hi.x, half.x > 0f, 0, ref tin, ref tout, ref axis) || !Slab(o.y, d.y, lo.y, hi.y, half.y > 0f, 1, ref tin, ref tout, ref axis)) continue;
                    if (axis < 0) continue;
                    if (tin < 0f) tin = 0f;
                    // A ray that only reaches the box at its end (within Inside) misses: the engine holds a resting
                    // body a contact offset off the face, so a ray ending at it stops short of the face.
                    if (tin > tout || tout <= 1e-6f || tin > dist || half == Vector2.zero && tin > dist - Inside) continue;
                    t = tin;
                    Vector2 centre = o + d * t;
                    if (axis == 0)
                    {
                        n = new Vector2(d.x > 0f ? -1f : 1f, 0f);
                        p = new Vector2(d.x > 0f ? clo.x : chi.x, Mid(centre.y - half.y, centre.y + half.y, clo.y, chi.y));
                    }
                    else
                    {
                        n = new Vector2(0f, d.y > 0f ? -1f : 1f);
                        p = new Vector2(Mid(centre.x - half.x, centre.x + half.x, clo.x, chi.x), d.y > 0f ? clo.y : chi.y);
                    }
                }
                if (!filter.AcceptsNormal(n)) continue;
                RaycastHit2D hit = new RaycastHit2D { m_Collider = c, m_Point = p, m_Normal = n, m_Distance = t };
                int at = s_Hits.Count;
                while (at > 0 && s_Hits[at - 1].m_Distance > t) at--;
                s_Hits.Insert(at, hit);
            }
            return s_Hits;
        }

        /// <summary>
        /// Narrows [tin, tout] to where o + d*t lies in [lo, hi] on one axis; false when never. Moving
        /// along that axis' edge counts for a ray but not for a box (a box sliding flush on a face).
        /// </summary>
        static bool Slab(float o, float d, float lo, float hi, bool box, int a, ref float tin, ref float tout, ref int axis)
        {
            if (Math.Abs(d) < 1e-12f) return box ? o > lo + Inside && o < hi - Inside : o >= lo && o <= hi;
            float t1 = (lo - o) / d, t2 = (hi - o) / d;
            if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
            if (t1 > tin) { tin = t1; axis = a; }
            if (t2 < tout) tout = t2;
            return true;
        }

        /// <summary>Middle of the overlap of [a0, a1] and [b0, b1] (clamped into [b0, b1]).</summary>
        static float Mid(float a0, float a1, float b0, float b1)
        {
            float lo = Math.Max(a0, b0), hi = Math.Min(a1, b1);
            return lo <= hi ? (lo + hi) * 0.5f : Mathf.Clamp((a0 + a1) * 0.5f, b0, b1);
        }
    }
}
