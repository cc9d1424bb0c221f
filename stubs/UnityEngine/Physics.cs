// Stand-in for Unity's physics, plain: box and sphere colliders as world-aligned shapes, triggers,
// collisions, rigidbodies with velocity and gravity pushed out of static colliders, raycasts,
// sphere overlaps and layer masks.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Has no Ignore member, unlike Unity's enum. OverlapSphere and Raycast below ignore this
    /// argument, so trigger colliders are always included. Unity gives the same result for
    /// UseGlobal only while Physics.queriesHitTriggers keeps its default of true.
    /// </summary>
    public enum QueryTriggerInteraction { UseGlobal, Collide }

    public struct LayerMask
    {
        public static readonly string[] names = new string[32];
        static LayerMask() { ResetNames(); }
        internal static void ResetNames()
        {
            Array.Clear(names, 0, 32);
            names[0] = "Default"; names[1] = "TransparentFX"; names[2] = "Ignore Raycast"; names[4] = "Water"; names[5] = "UI";
        }
        int mask;
        public static implicit operator int(LayerMask m) { return m.mask; }
        public static implicit operator LayerMask(int i) { return new LayerMask { mask = i }; }
        public static int NameToLayer(string layerName) { return Array.IndexOf(names, layerName); }
        public static int GetMask(params string[] layerNames)
        {
            int m = 0;
            foreach (string n in layerNames) { int l = NameToLayer(n); if (l >= 0) m |= 1 << l; }
            return m;
        }
    }

    public struct Bounds
    {
        public Vector3 center, extents;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }
        public Vector3 min { get { return center - extents; } }
        public Vector3 max { get { return center + extents; } }
        public bool Contains(Vector3 p) { return Math.Abs(p.x - center.x) <= extents.x && Math.Abs(p.y - center.y) <= extents.y && Math.Abs(p.z - center.z) <= extents.z; }
        public Vector3 ClosestPoint(Vector3 p) { return new Vector3(Math.Clamp(p.x, min.x, max.x), Math.Clamp(p.y, min.y, max.y), Math.Clamp(p.z, min.z, max.z)); }
    }

    public class Collider : Component
    {
        public bool isTrigger;
        [SerializeField] bool enabledFlag = true;
        public bool enabled { get { return enabledFlag; } set { enabledFlag = value; } }
        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
        internal virtual bool IsSphere { get { return false; } }
        internal virtual float WorldRadius { get { return 0; } }
        internal bool Active { get { return enabledFlag && !destroyed && gameObject.activeInHierarchy && !gameObject.IsTemplate; } }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;
        public override Bounds bounds
        {
            get
            {
                Quaternion r = transform.rotation;
                Vector3 h = Vector3.Scale(size * 0.5f, Abs(transform.lossyScale));
                Vector3 ax = r * new Vector3(h.x, 0, 0), ay = r * new Vector3(0, h.y, 0), az = r * new Vector3(0, 0, h.z);
                Vector3 e = Abs(ax) + Abs(ay) + Abs(az);
                return new Bounds { center = transform.TransformPoint(center), extents = e };
            }
        }
        static Vector3 Abs(Vector3 v) { return new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z)); }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;
        internal override bool IsSphere { get { return true; } }
        internal override float WorldRadius
        {
            get { Vector3 s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); }
        }
        public override Bounds bounds { get { float r = WorldRadius; return new Bounds { center = transform.TransformPoint(center), extents = new Vector3(r, r, r) }; } }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity = Vector3.zero;
        /// <summary>
        /// Stored but never applied, because Step moves bodies only by velocity. A body here never
        /// turns on its own, whereas Unity integrates angular velocity into the rotation each
        /// physics step.
        /// </summary>
        public Vector3 angularVelocity = Vector3.zero;
        public bool isKinematic, freezeRotation;
        [NonSerialized] internal Vector3 force;
        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
        /// <summary>
        /// The force is added without dividing by mass, which this stub lacks. It matches Unity's
        /// default ForceMode.Force only for a body of mass 1.
        /// </summary>
        public void AddForce(Vector3 f) { if (!isKinematic) force += f; }
        /// <summary>
        /// Adds the world-space torque times fixedDeltaTime straight to angular velocity, with no
        /// inertia tensor, unlike Unity, where the body's inertia scales the torque.
        /// </summary>
        public void AddRelativeTorque(Vector3 t) { if (!isKinematic) angularVelocity += transform.rotation * t * Time.fixedDeltaTime; }
    }

    public class Collision
    {
        /// <summary>
        /// Carries only the other collider. Unity's Collision also gives contact points, impulse
        /// and relative velocity, which this stub has no members for.
        /// </summary>
        internal Collider other;
        public Collider collider { get { return other; } }
        public GameObject gameObject { get { return other.gameObject; } }
        public Transform transform { get { return other.transform; } }
    }

    public struct RaycastHit
    {
        /// <summary>
        /// Only the point and the collider are filled. Unity's RaycastHit also reports normal and
        /// distance, which this stub lacks.
        /// </summary>
        public Vector3 point;
        public Collider collider;
        public Transform transform { get { return collider == null ? null : collider.transform; } }
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        public const int DefaultRaycastLayers = ~(1 << 2);
        public const int AllLayers = ~0;
        static HashSet<(Collider, Collider)> triggerPairs = new HashSet<(Collider, Collider)>();
        static HashSet<(Collider, Collider)> contactPairs = new HashSet<(Collider, Collider)>();

        internal static void Reset()
        {
            gravity = new Vector3(0, -9.81f, 0);
            triggerPairs.Clear(); contactPairs.Clear();
            LayerMask.ResetNames();
        }

        static List<Collider> AllColliders()
        {
            var list = new List<Collider>();
            foreach (GameObject g in Engine.LiveObjects())
                if (g.activeInHierarchy)
                    foreach (Component c in g.components)
                        if (c is Collider col && col.enabled && !col.destroyed) list.Add(col);
            return list;
        }

        internal static void Step(float dt)
        {
            // A body moves under gravity and its velocity whether or not its colliders are on, as in Unity.
            var colliders = new List<Collider>();
            var bodies = new List<Rigidbody>();
            foreach (GameObject g in Engine.LiveObjects())
                if (g.activeInHierarchy)
                    foreach (Component c in g.components)
                    {
                        if (c.destroyed) continue;
                        if (c is Collider col && col.enabled) colliders.Add(col);
                        else if (c is Rigidbody body) bodies.Add(body);
                    }
            var bodyOf = new Dictionary<Collider, Rigidbody>();
            foreach (Collider c in colliders) bodyOf[c] = c.attachedRigidbody;

            foreach (Rigidbody b in bodies.Where(b => !b.isKinematic))
            {
                b.velocity += gravity * dt;
                b.velocity += b.force * dt;
                b.force = Vector3.zero;
                b.transform.position += b.velocity * dt;
            }

            // Each collider's shape, computed once a step; a moving body's shapes again after it was pushed.
            var shapes = new Dictionary<Collider, Shape>();
            foreach (Collider c in colliders) shapes[c] = new Shape(c, bodyOf[c]);
            var touching = new HashSet<(Collider, Collider)>();
            var solids = colliders.Where(c => !c.isTrigger).ToList();
            foreach (Collider a in solids)
            {
                Rigidbody ba = bodyOf[a];
                if (ba == null || ba.isKinematic) continue;
                foreach (Collider b in solids)
                {
                    Rigidbody bb = bodyOf[b];
                    if (a == b || bb == ba || !a.Active || !b.Active) continue;
                    Bounds A = a.bounds, B = bb != null && !bb.isKinematic ? b.bounds : shapes[b].Box;
                    if (!Touches(A, B, ContactOffset)) continue;
                    bool otherDynamic = bb != null && !bb.isKinematic;
                    Vector3 push = Penetration(A, B);
                    if (otherDynamic) push *= 0.5f;
                    if (push != Vector3.zero)
                    {
                        ba.transform.position += push;
                        Vector3 n = push.normalized;
                        float into = Vector3.Dot(ba.velocity, n);
                        if (into < 0) ba.velocity -= n * into;
                    }
                    touching.Add(Order(a, b));
                }
            }
            // Only OnCollisionEnter is sent. Unlike Unity, no OnCollisionStay or OnCollisionExit
            // message is raised while a contact pair persists or when it ends.
            foreach (var key in touching.Where(k => !contactPairs.Contains(k)).ToList())
            {
                SendPair(key.Item1, "OnCollisionEnter", new Collision { other = key.Item2 });
                SendPair(key.Item2, "OnCollisionEnter", new Collision { other = key.Item1 });
            }
            contactPairs = touching;

            foreach (Collider c in colliders)
                if (bodyOf[c] != null && !bodyOf[c].isKinematic) shapes[c] = new Shape(c, bodyOf[c]);
            var current = new HashSet<(Collider, Collider)>();
            foreach (Shape a in shapes.Values)
            {
                if (a.Body == null) continue;
                foreach (Shape b in shapes.Values)
                {
                    if (a == b || !(a.Collider.isTrigger || b.Collider.isTrigger) || a.Body == b.Body) continue;
                    var key = Order(a.Collider, b.Collider);
                    if (current.Contains(key) || !a.Overlaps(b)) continue;
                    current.Add(key);
                }
            }
            foreach (var key in current)
                Pair(key, triggerPairs.Contains(key) ? "OnTriggerStay" : "OnTriggerEnter");
            foreach (var key in triggerPairs.Where(k => !current.Contains(k)).ToList())
                if (key.Item1.Active && key.Item2.Active) Pair(key, "OnTriggerExit");
            triggerPairs = current;
        }

        sealed class Shape
        {
            public readonly Collider Collider;
            public readonly Rigidbody Body;
            public readonly Bounds Box;
            readonly bool sphere;
            readonly float radius;
            public Shape(Collider c, Rigidbody body) { Collider = c; Body = body; Box = c.bounds; sphere = c.IsSphere; radius = sphere ? c.WorldRadius : 0; }
            public bool Overlaps(Shape o)
            {
                if (sphere && o.sphere) { float r = radius + o.radius; return (Box.center - o.Box.center).sqrMagnitude <= r * r; }
                if (sphere) return (o.Box.ClosestPoint(Box.center) - Box.center).sqrMagnitude <= radius * radius;
                if (o.sphere) return o.Overlaps(this);
                return Touches(Box, o.Box, ContactOffset);
            }
        }

        static (Collider, Collider) Order(Collider a, Collider b) { return a.id < b.id ? (a, b) : (b, a); }
        static void Pair((Collider a, Collider b) key, string message)
        {
            if (!key.a.Active || !key.b.Active) return;
            SendPair(key.a, message, key.b);
            if (key.a.Active && key.b.Active) SendPair(key.b, message, key.a);
        }
        static void SendPair(Collider self, string message, object arg)
        {
            Engine.Send(self.gameObject, message, arg);
            Rigidbody body = self.attachedRigidbody;
            if (body != null && body.gameObject != self.gameObject) Engine.Send(body.gameObject, message, arg);
        }

        static bool Touches(Bounds a, Bounds b, float slack)
        {
            return Math.Abs(a.center.x - b.center.x) < a.extents.x + b.extents.x + slack
                && Math.Abs(a.center.y - b.center.y) < a.extents.y + b.extents.y + slack
                && Math.Abs(a.center.z - b.center.z) < a.extents.z + b.extents.z + slack;
        }
        const float ContactOffset = 0.01f, StepOffset = 0.05f;
        // The smallest move of a that takes it out of b; a body standing on b's top is lifted rather than stopped at a seam.
        static Vector3 Penetration(Bounds a, Bounds b)
        {
            Vector3 d = a.center - b.center;
            float px = a.extents.x + b.extents.x - Math.Abs(d.x);
            float py = a.extents.y + b.extents.y - Math.Abs(d.y);
            float pz = a.extents.z + b.extents.z - Math.Abs(d.z);
            if (px <= 0 || py <= 0 || pz <= 0) return Vector3.zero;
            if (py <= px && py <= pz || d.y > 0 && py < StepOffset) return new Vector3(0, d.y >= 0 ? py : -py, 0);
            if (px <= pz) return new Vector3(d.x >= 0 ? px : -px, 0, 0);
            return new Vector3(0, 0, d.z >= 0 ? pz : -pz);
        }

        static bool SphereHits(Collider c, Vector3 center, float radius)
        {
            if (c.IsSphere) { float r = radius + c.WorldRadius; return (c.bounds.center - center).sqrMagnitude <= r * r; }
            return (c.bounds.ClosestPoint(center) - center).sqrMagnitude <= radius * radius;
        }

        static bool Hits(Collider c, int layerMask)
        {
            return (layerMask & (1 << c.gameObject.layer)) != 0;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return AllColliders().Where(c => Hits(c, layerMask) && SphereHits(c, position, radius)).ToArray();
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            hitInfo = default(RaycastHit);
            Vector3 dir = direction.normalized;
            float best = maxDistance;
            bool found = false;
            foreach (Collider c in AllColliders())
            {
                if (!Hits(c, layerMask)) continue;
                if (RayHit(c, origin, dir, out float t) && t <= best)
                {
                    best = t; found = true;
                    hitInfo = new RaycastHit { collider = c, point = origin + dir * t };
                }
            }
            return found;
        }

        // Where the ray enters the collider's shape; a ray that starts inside does not hit it (as in Unity).
        static bool RayHit(Collider c, Vector3 o, Vector3 d, out float t)
        {
            Bounds b = c.bounds;
            t = 0;
            if (c.IsSphere)
            {
                float r = c.WorldRadius;
                Vector3 m = o - b.center;
                float bb = Vector3.Dot(m, d), cc = Vector3.Dot(m, m) - r * r;
                if (cc <= 0) return false;
                float disc = bb * bb - cc;
                if (bb > 0 || disc < 0) return false;
                t = -bb - (float)Math.Sqrt(disc);
                return true;
            }
            if (b.Contains(o)) return false;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z }, mns = { b.min.x, b.min.y, b.min.z }, mxs = { b.max.x, b.max.y, b.max.z };
            for (int i = 0; i < 3; i++)
            {
                float oi = os[i], di = ds[i], mn = mns[i], mx = mxs[i];
                if (Math.Abs(di) < 1e-8f) { if (oi < mn || oi > mx) return false; continue; }
                float t1 = (mn - oi) / di, t2 = (mx - oi) / di;
                if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
                if (t1 > tmin) tmin = t1;
                tmax = Math.Min(tmax, t2);
                if (tmin > tmax) return false;
            }
            if (tmin < 0) return false;
            t = tmin;
            return true;
        }
    }
}
