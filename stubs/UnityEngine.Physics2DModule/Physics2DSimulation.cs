// Stand-in for the engine's 2D physics step (engine 2D physics): each fixed step integrates the bodies, pushes dynamic ones out of solid colliders, records contacts and sends the trigger and collision messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// The step runs at the FixedUpdate phase, after the FixedUpdate messages. Pairs on the same body,
    /// on layers the matrix ignores, or with no body on either side never interact. Solid pairs need a
    /// dynamic body; trigger pairs need any body. Messages: Enter on the first step of an overlap, Stay
    /// on each later one, Exit on the step it ends (also when a collider is disabled or destroyed).
    /// </summary>
    public static partial class Physics2D
    {
        sealed class Shape { public Collider2D c; public Rigidbody2D body; public Vector2 lo, hi; public bool trigger; public int layer; }
        struct Pair { public Collider2D a, b; public Rigidbody2D ba, bb; }
        struct Message { public string name; public Collider2D self; public Rigidbody2D body; public object arg; }

        const float Skin = 1e-4f, Touch = 0.01f;
        /// <summary>Acceleration applied to dynamic bodies, times their gravityScale.</summary>
        static readonly Vector2 s_Gravity = new Vector2(0f, -9.81f);
        internal static readonly List<Collider2D> s_Colliders = new List<Collider2D>();
        static readonly List<Rigidbody2D> s_Bodies = new List<Rigidbody2D>();
        static readonly List<Shape> s_Shapes = new List<Shape>();
        static readonly List<Message> s_Messages = new List<Message>();
        static Dictionary<long, Pair> s_Triggers = new Dictionary<long, Pair>(), s_Collisions = new Dictionary<long, Pair>();
        static Dictionary<long, Pair> s_NextTriggers = new Dictionary<long, Pair>(), s_NextCollisions = new Dictionary<long, Pair>();
        static int s_Serial;
        static bool s_Hooked;

        internal static void Register(Collider2D c) { c.m_Serial = ++s_Serial; s_Colliders.Add(c); Hook(); }
        internal static void Register(Rigidbody2D b) { s_Bodies.Add(b); Hook(); }

        static void Hook()
        {
            if (s_Hooked) return;
            s_Hooked = true;
            EngineLoop.Phase += phase => { if (phase == typeof(UnityEngine.Experimental.PlayerLoop.FixedUpdate)) Step(Time.fixedDeltaTime); };
        }

        /// <summary>A collider takes part when enabled on an active object and its body (if any) is simulated.</summary>
        internal static bool Live(Collider2D c, out Rigidbody2D body)
        {
            body = null;
            if (c.m_Destroyed || !c.m_Enabled || !c.m_GameObject.activeInHierarchy) return false;
            body = c.Body;
            return body == null || body.m_Simulated;
        }

        static bool Dynamic(Rigidbody2D b) { return b != null && b.m_BodyType == RigidbodyType2D.Dynamic; }

        static void Step(float dt)
        {
            s_Colliders.RemoveAll(c => c.m_Destroyed);
            s_Bodies.RemoveAll(b => b.m_Destroyed);
            foreach (Rigidbody2D b in s_Bodies)
            {
                b.m_Contacts.Clear();
                b.m_Touching.Clear();
                b.m_StepMove = Vector2.zero;
                if (b.m_Simulated && b.m_GameObject.activeInHierarchy) Integrate(b, dt);
                b.m_Force = Vector2.zero;
                b.m_Torque = 0f;
            }
            s_Shapes.Clear();
            foreach (Collider2D c in s_Colliders)
            {
                if (!Live(c, out Rigidbody2D body)) continue;
                c.GetBox(out Vector2 lo, out Vector2 hi);
                s_Shapes.Add(new Shape { c = c, body = body, lo = lo, hi = hi, trigger = c.isTrigger, layer = c.m_GameObject.layer });
            }
            for (int i = 0; i < 8; i++)
                if (!(Resolve(true) | Resolve(false))) break;
            Detect();
            Message[] messages = s_Messages.ToArray();
            s_Messages.Clear();
            foreach (Message m in messages) Send(m);
        }

        static void Integrate(Rigidbody2D b, float dt)
        {
            if (b.m_BodyType == RigidbodyType2D.Dynamic)
            {
                float m = b.mass;
                b.m_Velocity = (b.m_Velocity + (s_Gravity * b.gravityScale + b.m_Force / m) * dt) * (1f / (1f + dt * b.drag));
                if (b.m_Torque != 0f) b.m_AngularVelocity += b.m_Torque / (m * Inertia(b)) * dt * Mathf.Rad2Deg;
                b.m_AngularVelocity *= 1f / (1f + dt * b.angularDrag);
            }
            Vector2 move = b.m_Velocity * dt;
            if (move.x != 0f || move.y != 0f) { b.transform.position += (Vector3)move; b.m_StepMove = move; }
            if (b.m_AngularVelocity != 0f) b.transform.Rotate(0f, 0f, b.m_AngularVelocity * dt);
        }

        /// <summary>Moment of inertia per unit mass of the body's first collider box (a unit box when none).</summary>
        static float Inertia(Rigidbody2D b)
        {
            foreach (Collider2D c in s_Colliders)
                if (Live(c, out Rigidbody2D cb) && cb == b)
                {
                    c.GetBox(out Vector2 lo, out Vector2 hi);
                    Vector2 s = hi - lo;
                    float i = (s.x * s.x + s.y * s.y) / 12f;
                    if (i > 1e-6f) return i;
                }
            return 1f / 6f;
        }

        /// <summary>
        /// One pass pushing dynamic bodies out of solid colliders, over the pairs of two dynamic bodies or
        /// else over those against static or kinematic ones (run last, so nothing stays inside those).
        /// False when nothing overlapped.
        /// </summary>
        static bool Resolve(bool dynamicPairs)
        {
            bool any = false;
            for (int i = 0; i < s_Shapes.Count; i++)
                for (int j = i + 1; j < s_Shapes.Count; j++)
                {
                    Shape a = s_Shapes[i], b = s_Shapes[j];
                    if (a.trigger || b.trigger || a.body == b.body || !LayersCollide(a.layer, b.layer)) continue;
                    if (!Dynamic(a.body)) { Shape s = a; a = b; b = s; }
                    if (!Dynamic(a.body) || Dynamic(b.body) != dynamicPairs) continue;
                    float ox = Math.Min(a.hi.x, b.hi.x) - Math.Max(a.lo.x, b.lo.x), oy = Math.Min(a.hi.y, b.hi.y) - Math.Max(a.lo.y, b.lo.y);
                    if (ox <= Skin || oy <= Skin) continue;
                    Separation(a, b, ox, oy, out Vector2 n, out float depth);
                    bool bothDynamic = Dynamic(b.body);
                    float ma = a.body.mass, mb = bothDynamic ? b.body.mass : 0f;
                    float share = bothDynamic ? mb / (ma + mb) : 1f;
                    Push(a.body, n * (depth * share));
                    if (bothDynamic) Push(b.body, n * (-depth * (1f - share)));
                    float va = Vector2.Dot(a.body.m_Velocity, n), vb = b.body != null ? Vector2.Dot(b.body.m_Velocity, n) : 0f;
                    if (va < vb)
                    {
                        if (bothDynamic)
                        {
                            float v = (ma * va + mb * vb) / (ma + mb);
                            a.body.m_Velocity += n * (v - va);
                            b.body.m_Velocity += n * (v - vb);
                        }
                        else a.body.m_Velocity += n * (vb - va);
                    }
                    any = true;
                }
            return any;
        }

        /// <summary>
        /// The push direction for a (unit n, pointing from b to a) and its depth. Boxes already overlapping
        /// before this step's move separate along the axis of least penetration; otherwise along the axis on
        /// which they were apart before it (y when apart on both), so a body sliding over the seam of two
        /// flush boxes is not caught on the next box's edge.
        /// </summary>
        static void Separation(Shape a, Shape b, float ox, float oy, out Vector2 n, out float depth)
        {
            Vector2 ma = a.body.m_StepMove, mb = b.body != null ? b.body.m_StepMove : Vector2.zero;
            Vector2 plo = a.lo - ma, phi = a.hi - ma, qlo = b.lo - mb, qhi = b.hi - mb;
            bool prevX = Math.Min(phi.x, qhi.x) - Math.Max(plo.x, qlo.x) > Skin, prevY = Math.Min(phi.y, qhi.y) - Math.Max(plo.y, qlo.y) > Skin;
            bool xAxis = prevX && prevY ? ox < oy : prevY;
            if (xAxis)
            {
                bool right = prevX && prevY ? a.lo.x + a.hi.x >= b.lo.x + b.hi.x : plo.x + phi.x >= qlo.x + qhi.x;
                n = new Vector2(right ? 1f : -1f, 0f);
                depth = right ? b.hi.x - a.lo.x : a.hi.x - b.lo.x;
            }
            else
            {
                bool up = prevX && prevY ? a.lo.y + a.hi.y >= b.lo.y + b.hi.y : plo.y + phi.y >= qlo.y + qhi.y;
                n = new Vector2(0f, up ? 1f : -1f);
                depth = up ? b.hi.y - a.lo.y : a.hi.y - b.lo.y;
            }
        }

        static void Push(Rigidbody2D body, Vector2 delta)
        {
            body.transform.position += (Vector3)delta;
            foreach (Shape s in s_Shapes)
                if (s.body == body) { s.lo += delta; s.hi += delta; }
        }

        /// <summary>Finds touching solid pairs (contacts) and overlapping trigger pairs, and queues their messages.</summary>
        static void Detect()
        {
            s_NextTriggers.Clear();
            s_NextCollisions.Clear();
            for (int i = 0; i < s_Shapes.Count; i++)
                for (int j = i + 1; j < s_Shapes.Count; j++)
                {
                    Shape a = s_Shapes[i], b = s_Shapes[j];
                    if (a.body == b.body || !LayersCollide(a.layer, b.layer)) continue;
                    float ox = Math.Min(a.hi.x, b.hi.x) - Math.Max(a.lo.x, b.lo.x), oy = Math.Min(a.hi.y, b.hi.y) - Math.Max(a.lo.y, b.lo.y);
                    long key = a.c.m_Serial < b.c.m_Serial ? ((long)a.c.m_Serial << 32) | (uint)b.c.m_Serial : ((long)b.c.m_Serial << 32) | (uint)a.c.m_Serial;
                    Pair pair = new Pair { a = a.c, b = b.c, ba = a.body, bb = b.body };
                    if (a.trigger || b.trigger)
                    {
                        if (ox < 0f || oy < 0f) continue;
                        s_NextTriggers[key] = pair;
                        a.body?.m_Touching.Add(b.c);
                        b.body?.m_Touching.Add(a.c);
                        string name = s_Triggers.ContainsKey(key) ? "OnTriggerStay2D" : "OnTriggerEnter2D";
                        Queue(name, a.c, a.body, b.c);
                        Queue(name, b.c, b.body, a.c);
                        continue;
                    }
                    if (!Dynamic(a.body) && !Dynamic(b.body)) continue;
                    if (ox < -Touch || oy < -Touch || Math.Max(ox, oy) <= 0f) continue;
                    Vector2 n = ox < oy ? new Vector2(a.lo.x + a.hi.x >= b.lo.x + b.hi.x ? 1f : -1f, 0f) : new Vector2(0f, a.lo.y + a.hi.y >= b.lo.y + b.hi.y ? 1f : -1f);
                    ContactPoint2D ca = new ContactPoint2D { m_Normal = n, m_Collider = b.c };
                    ContactPoint2D cb = new ContactPoint2D { m_Normal = new Vector2(0f - n.x, 0f - n.y), m_Collider = a.c };
                    if (a.body != null) { a.body.m_Contacts.Add(ca); a.body.m_Touching.Add(b.c); }
                    if (b.body != null) { b.body.m_Contacts.Add(cb); b.body.m_Touching.Add(a.c); }
                    s_NextCollisions[key] = pair;
                    string msg = s_Collisions.ContainsKey(key) ? "OnCollisionStay2D" : "OnCollisionEnter2D";
                    Queue(msg, a.c, a.body, new Collision2D { m_Contacts = new[] { ca } });
                    Queue(msg, b.c, b.body, new Collision2D { m_Contacts = new[] { cb } });
                }
            foreach (KeyValuePair<long, Pair> old in s_Triggers)
                if (!s_NextTriggers.ContainsKey(old.Key))
                {
                    Queue("OnTriggerExit2D", old.Value.a, old.Value.ba, old.Value.b);
                    Queue("OnTriggerExit2D", old.Value.b, old.Value.bb, old.Value.a);
                }
            foreach (KeyValuePair<long, Pair> old in s_Collisions)
                if (!s_NextCollisions.ContainsKey(old.Key))
                {
                    Queue("OnCollisionExit2D", old.Value.a, old.Value.ba, new Collision2D { m_Contacts = new ContactPoint2D[0] });
                    Queue("OnCollisionExit2D", old.Value.b, old.Value.bb, new Collision2D { m_Contacts = new ContactPoint2D[0] });
                }
            Dictionary<long, Pair> t = s_Triggers; s_Triggers = s_NextTriggers; s_NextTriggers = t;
            t = s_Collisions; s_Collisions = s_NextCollisions; s_NextCollisions = t;
        }

        static void Queue(string name, Collider2D self, Rigidbody2D body, object arg)
        {
            s_Messages.Add(new Message { name = name, self = self, body = body, arg = arg });
        }

        /// <summary>Sends to the collider's object and to its body's object when that is another one.</summary>
        static void Send(Message m)
        {
            GameObject go = m.self.m_Destroyed ? null : m.self.m_GameObject;
            if (go != null) SendTo(go, m);
            if (m.body != null && m.body.m_GameObject != go) SendTo(m.body.m_GameObject, m);
        }

        /// <summary>Every script of an active object gets it, disabled ones included (as the engine does).</summary>
        static void SendTo(GameObject go, Message m)
        {
            if (go.m_Destroyed || !go.activeInHierarchy) return;
            foreach (Component c in go.m_Components.ToArray())
                if (c is MonoBehaviour mb && !mb.m_Destroyed && mb.m_Awoken) EngineLoop.Call(mb, m.name, m.arg, true);
        }
    }
}
