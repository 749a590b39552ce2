// Stand-in for the Unity engine (UnityEngine): 2D rigidbodies, circle and box colliders, trigger enters and overlap queries.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Step moves the body only by its velocity: there is no gravity, mass, drag or collision
    /// response as Unity's dynamic bodies have.
    /// </summary>
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        [NonSerialized] internal bool synced;
        [NonSerialized] private Vector2 pos;
        [NonSerialized] private float rot;
        [NonSerialized] private Vector3 lastPos;
        [NonSerialized] private Quaternion lastRot;
        [NonSerialized] private bool posSet, rotSet;

        /// <summary>The body's own position: taken from the transform at a step only if the transform moved.</summary>
        public Vector2 position
        {
            get { Sync(); return pos; }
            set { Sync(); pos = value; posSet = true; }
        }

        public float rotation
        {
            get { Sync(); return rot; }
            set { Sync(); rot = value; rotSet = true; }
        }

        private void Sync()
        {
            if (synced) return;
            synced = true;
            Take();
        }

        private void Take()
        {
            Transform t = transform;
            lastPos = t.position;
            lastRot = t.rotation;
            pos = lastPos;
            rot = lastRot.eulerAngles.z;
        }

        internal void Step(float dt)
        {
            Sync();
            Transform t = transform;
            if (t.position != lastPos) { pos = t.position; lastPos = t.position; }
            if (t.rotation != lastRot) { rot = t.rotation.eulerAngles.z; lastRot = t.rotation; }
            if (velocity != Vector2.zero || posSet)
            {
                pos += velocity * dt;
                t.position = new Vector3(pos.x, pos.y, t.position.z);
                lastPos = t.position;
            }
            if (rotSet)
            {
                t.rotation = Quaternion.Euler(0f, 0f, rot);
                lastRot = t.rotation;
            }
            posSet = rotSet = false;
        }

        private void Awake() { Physics2D.bodies.Add(this); Physics2D.bodyVersion++; synced = true; Take(); }
        private void OnDestroy() { Physics2D.bodies.Remove(this); Physics2D.bodyVersion++; }
    }

    /// <summary>A collider's world shape: a circle (c, r) or an oriented box (c, unit axes ux/uy, half sizes hx/hy), with its bounds.</summary>
    internal struct Shape2D
    {
        public bool box;
        public Vector2 c, ux, uy, min, max;
        public float r, hx, hy;

        public static Shape2D Circle(Vector2 c, float r)
        {
            return new Shape2D { c = c, r = r, min = new Vector2(c.x - r, c.y - r), max = new Vector2(c.x + r, c.y + r) };
        }

        /// <summary>A box of the given size whose x axis points along the unit vector (cs, sn).</summary>
        public static Shape2D Box(Vector2 c, float w, float h, float cs, float sn)
        {
            float hx = Math.Abs(w) / 2, hy = Math.Abs(h) / 2, ex = Math.Abs(cs) * hx + Math.Abs(sn) * hy, ey = Math.Abs(sn) * hx + Math.Abs(cs) * hy;
            return new Shape2D { box = true, c = c, ux = new Vector2(cs, sn), uy = new Vector2(-sn, cs), hx = hx, hy = hy, min = new Vector2(c.x - ex, c.y - ey), max = new Vector2(c.x + ex, c.y + ey) };
        }

        public bool Overlaps(ref Shape2D o)
        {
            if (min.x > o.max.x || o.min.x > max.x || min.y > o.max.y || o.min.y > max.y) return false;
            if (!box && !o.box) return (c - o.c).sqrMagnitude < (r + o.r) * (r + o.r);
            if (box && !o.box) return o.Overlaps(ref this);
            if (!box) return o.Closest(c, r);
            return !(Separates(ref o, ux) || Separates(ref o, uy) || Separates(ref o, o.ux) || Separates(ref o, o.uy));
        }

        private bool Closest(Vector2 p, float rad)
        {
            Vector2 d = p - c;
            float x = Mathf.Clamp(Vector2.Dot(d, ux), -hx, hx), y = Mathf.Clamp(Vector2.Dot(d, uy), -hy, hy);
            return (d - ux * x - uy * y).sqrMagnitude < rad * rad;
        }

        private float Extent(Vector2 axis) { return hx * Math.Abs(Vector2.Dot(ux, axis)) + hy * Math.Abs(Vector2.Dot(uy, axis)); }

        private bool Separates(ref Shape2D o, Vector2 axis)
        {
            return Math.Abs(Vector2.Dot(o.c - c, axis)) >= Extent(axis) + o.Extent(axis);
        }
    }

    public abstract class Collider2D : Behaviour
    {
        [SerializeField] private Vector2 m_Offset;
        /// <summary>
        /// isTrigger is never read: every pair that starts to overlap gets OnTriggerEnter2D,
        /// whereas Unity sends trigger messages only when a collider is a trigger and collision
        /// messages otherwise.
        /// </summary>
        public bool isTrigger;
        [NonSerialized] internal Rigidbody2D body;
        [NonSerialized] private int bodyVersion = -1;
        [NonSerialized] private Transform bodyParent;
        [NonSerialized] internal Shape2D shape;
        [NonSerialized] internal readonly int id = ++Physics2D.ids;
        [NonSerialized] internal readonly List<Collider2D> contacts = new List<Collider2D>();
        [NonSerialized] internal bool moved;
        [NonSerialized] private Vector2 lastMin, lastMax;

        public Vector2 offset { get { return m_Offset; } set { m_Offset = value; } }

        /// <summary>The Rigidbody2D on this object or its nearest parent.</summary>
        public Rigidbody2D attachedRigidbody
        {
            get
            {
                Transform p = transform.parent;
                if (bodyVersion != Physics2D.bodyVersion || (object)p != bodyParent)
                {
                    bodyParent = p;
                    body = null;
                    for (Transform t = transform; t != null && body == null; t = t.parent) body = t.GetComponent<Rigidbody2D>();
                    bodyVersion = Physics2D.bodyVersion;
                }
                return body;
            }
        }

        /// <summary>The world shape from the transform, or false when it surely lies outside (min, max).</summary>
        internal bool World(Vector2 min, Vector2 max)
        {
            Transform t = transform;
            Vector3 s = t.lossyScale;
            Vector2 c = t.TransformPoint(m_Offset);
            float k = Math.Max(Math.Abs(s.x), Math.Abs(s.y)), e = Reach * k;
            if (c.x + e < min.x || c.x - e > max.x || c.y + e < min.y || c.y - e > max.y) return false;
            shape = Make(c, t, s, k);
            return true;
        }

        /// <summary>Whether the world shape's bounds changed since the last step.</summary>
        internal void Moved()
        {
            moved = shape.min.x != lastMin.x || shape.min.y != lastMin.y || shape.max.x != lastMax.x || shape.max.y != lastMax.y;
            lastMin = shape.min;
            lastMax = shape.max;
        }

        internal abstract float Reach { get; }
        internal abstract Shape2D Make(Vector2 centre, Transform t, Vector3 scale, float maxScale);

        private void OnEnable() { Physics2D.colliders.Add(this); lastMin.x = float.NaN; }
        private void OnDisable() { Drop(); }
        private void OnDestroy() { Drop(); }

        private void Drop()
        {
            Physics2D.colliders.Remove(this);
            foreach (Collider2D p in contacts) p.contacts.Remove(this);
            contacts.Clear();
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal override float Reach { get { return radius; } }
        internal override Shape2D Make(Vector2 centre, Transform t, Vector3 s, float k) { return Shape2D.Circle(centre, radius * k); }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        internal override float Reach { get { return size.magnitude / 2; } }
        internal override Shape2D Make(Vector2 centre, Transform t, Vector3 s, float k)
        {
            Vector3 ux = t.rotation * Vector3.right;
            float m = (float)Math.Sqrt(ux.x * ux.x + ux.y * ux.y);
            return m < 1e-6f ? Shape2D.Box(centre, size.x * s.x, size.y * s.y, 1, 0) : Shape2D.Box(centre, size.x * s.x, size.y * s.y, ux.x / m, ux.y / m);
        }
    }

    public static class Physics2D
    {
        internal static int ids, bodyVersion;
        internal static readonly List<Rigidbody2D> bodies = new List<Rigidbody2D>();
        internal static readonly List<Collider2D> colliders = new List<Collider2D>();
        private static readonly List<Collider2D> live = new List<Collider2D>(), moving = new List<Collider2D>(), enters = new List<Collider2D>();
        private static readonly Collider2D[] one = new Collider2D[1];
        private static readonly Vector2 far = new Vector2(float.MaxValue, float.MaxValue);
        private static readonly Comparison<Collider2D> byMinX = (p, q) => p.shape.min.x.CompareTo(q.shape.min.x);

        static Physics2D()
        {
            Engine.Resetting += () => { bodies.Clear(); colliders.Clear(); };
        }

        /// <summary>One physics step: moves the bodies, then sends OnTriggerEnter2D to both sides of each pair that started to overlap.
        /// Touching pairs are kept in the colliders' contacts; pairs of two unmoved colliders keep their state.</summary>
        public static void Simulate(float dt)
        {
            // No OnTriggerStay2D or OnTriggerExit2D is ever sent and nothing is returned, whereas
            // Unity sends both and its Simulate returns whether the simulation ran.
            foreach (Rigidbody2D b in bodies.ToArray())
                if (b != null && b.gameObject.activeInHierarchy) b.Step(dt);
            live.Clear();
            moving.Clear();
            float wide = 0;
            foreach (Collider2D c in colliders)
            {
                if (c == null || !c.isActiveAndEnabled) continue;
                c.World(-far, far);
                c.Moved();
                live.Add(c);
                wide = Math.Max(wide, c.shape.max.x - c.shape.min.x);
                c.body = c.attachedRigidbody;
                if (c.moved) moving.Add(c);
            }
            live.Sort(byMinX);
            enters.Clear();
            foreach (Collider2D c in live)
                for (int k = c.moved ? c.contacts.Count - 1 : -1; k >= 0; k--)
                {
                    Collider2D p = c.contacts[k];
                    if (!c.shape.Overlaps(ref p.shape)) { c.contacts.RemoveAt(k); p.contacts.Remove(c); }
                }
            foreach (Collider2D a in moving)
            {
                int lo = 0, hi = live.Count;
                while (lo < hi)
                {
                    int mid = (lo + hi) / 2;
                    if (live[mid].shape.min.x < a.shape.min.x - wide) lo = mid + 1; else hi = mid;
                }
                for (int j = lo; j < live.Count && live[j].shape.min.x <= a.shape.max.x; j++)
                {
                    Collider2D b = live[j];
                    if ((object)b.body == a.body || (b.moved && b.id <= a.id)
                        || !a.shape.Overlaps(ref b.shape) || a.contacts.Contains(b)) continue;
                    a.contacts.Add(b);
                    b.contacts.Add(a);
                    enters.Add(a);
                    enters.Add(b);
                }
            }
            Collider2D[] e = enters.ToArray();
            for (int i = 0; i < e.Length; i += 2)
            {
                Send(e[i], e[i + 1]);
                Send(e[i + 1], e[i]);
            }
        }

        /// <summary>Trigger messages go to the collider's object and to its rigidbody's object, as Unity.</summary>
        private static void Send(Collider2D to, Collider2D other)
        {
            if (to == null) return;
            GameObject g = to.gameObject;
            g.SendMessage("OnTriggerEnter2D", other, SendMessageOptions.DontRequireReceiver);
            Rigidbody2D b = to.attachedRigidbody;
            if (b != null && b.gameObject != g) b.gameObject.SendMessage("OnTriggerEnter2D", other, SendMessageOptions.DontRequireReceiver);
        }

        private static int Query(Shape2D s, int mask, Collider2D[] results)
        {
            int n = 0;
            foreach (Collider2D c in colliders)
            {
                if (n >= results.Length) break;
                if (c == null || !c.isActiveAndEnabled || ((1 << c.gameObject.layer) & mask) == 0 || !c.World(s.min, s.max)) continue;
                if (s.Overlaps(ref c.shape)) results[n++] = c;
            }
            return n;
        }

        /// <summary>A collider on the mask's layers that overlaps the circle, or null; uses the colliders' current transforms.</summary>
        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask = -1)
        {
            // The default mask of -1, here and in OverlapBoxNonAlloc, takes every layer, whereas
            // Unity's default, Physics2D.DefaultRaycastLayers, leaves out the Ignore Raycast
            // layer.
            one[0] = null;
            Query(Shape2D.Circle(point, radius), layerMask, one);
            return one[0];
        }

        public static int OverlapBoxNonAlloc(Vector2 point, Vector2 size, float angle, Collider2D[] results, int layerMask = -1)
        {
            float a = angle * Mathf.Deg2Rad;
            return Query(Shape2D.Box(point, size.x, size.y, (float)Math.Cos(a), (float)Math.Sin(a)), layerMask, results);
        }
    }
}
