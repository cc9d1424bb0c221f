// Stand-in for Unity's physics, plain: box and sphere colliders as world-aligned shapes, triggers,
// collisions, rigidbodies with velocity and gravity pushed out of static colliders, raycasts,
// sphere overlaps and layer masks.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }
    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezePosition = 14,
        FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64, FreezeRotation = 112, FreezeAll = 126
    }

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
        public int value { get { return mask; } set { mask = value; } }
        public static implicit operator int(LayerMask m) { return m.mask; }
        public static implicit operator LayerMask(int i) { return new LayerMask { mask = i }; }
        public static int NameToLayer(string layerName) { return Array.IndexOf(names, layerName); }
        public static string LayerToName(int layer) { return layer >= 0 && layer < 32 ? names[layer] ?? "" : ""; }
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
        public Vector3 size { get { return extents * 2f; } }
        public Vector3 min { get { return center - extents; } }
        public Vector3 max { get { return center + extents; } }
        public bool Contains(Vector3 p) { return Math.Abs(p.x - center.x) <= extents.x && Math.Abs(p.y - center.y) <= extents.y && Math.Abs(p.z - center.z) <= extents.z; }
        public Vector3 ClosestPoint(Vector3 p) { return new Vector3(Math.Clamp(p.x, min.x, max.x), Math.Clamp(p.y, min.y, max.y), Math.Clamp(p.z, min.z, max.z)); }
        public bool Intersects(Bounds b) { return Math.Abs(center.x - b.center.x) <= extents.x + b.extents.x && Math.Abs(center.y - b.center.y) <= extents.y + b.extents.y && Math.Abs(center.z - b.center.z) <= extents.z + b.extents.z; }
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
        public Vector3 ClosestPoint(Vector3 p)
        {
            if (!IsSphere) return bounds.ClosestPoint(p);
            Vector3 d = p - bounds.center;
            return d.magnitude <= WorldRadius ? p : bounds.center + d.normalized * WorldRadius;
        }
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
        public Vector3 angularVelocity = Vector3.zero;
        public float mass = 1f, drag, angularDrag = 0.05f;
        public bool useGravity = true, isKinematic, freezeRotation;
        public RigidbodyConstraints constraints;
        [NonSerialized] internal Vector3 force;
        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
        public void MovePosition(Vector3 p) { transform.position = p; }
        public void MoveRotation(Quaternion r) { transform.rotation = r; }
        public void AddForce(Vector3 f) { AddForce(f, ForceMode.Force); }
        public void AddForce(Vector3 f, ForceMode mode)
        {
            if (isKinematic) return;
            switch (mode)
            {
                case ForceMode.Force: force += f / mass; break;
                case ForceMode.Acceleration: force += f; break;
                case ForceMode.Impulse: velocity += f / mass; break;
                default: velocity += f; break;
            }
        }
        public void AddForce(float x, float y, float z) { AddForce(new Vector3(x, y, z)); }
        public void AddRelativeForce(Vector3 f, ForceMode mode = ForceMode.Force) { AddForce(transform.rotation * f, mode); }
        public void AddTorque(Vector3 t, ForceMode mode = ForceMode.Force) { if (!isKinematic) angularVelocity += t / mass * (mode == ForceMode.Force ? Time.fixedDeltaTime : 1f); }
        public void AddRelativeTorque(Vector3 t, ForceMode mode = ForceMode.Force) { AddTorque(transform.rotation * t, mode); }
        public void Sleep() { velocity = Vector3.zero; angularVelocity = Vector3.zero; }
        public void WakeUp() { }
        internal bool Active { get { return !destroyed && gameObject.activeInHierarchy && !gameObject.IsTemplate; } }
    }

    public struct ContactPoint
    {
        public Vector3 point, normal;
    }

    public class Collision
    {
        internal Collider other;
        internal Vector3 relative, contactPoint, contactNormal;
        public Collider collider { get { return other; } }
        public GameObject gameObject { get { return other.gameObject; } }
        public Transform transform { get { return other.transform; } }
        public Rigidbody rigidbody { get { return other.attachedRigidbody; } }
        public Vector3 relativeVelocity { get { return relative; } }
        public ContactPoint[] contacts { get { return new[] { new ContactPoint { point = contactPoint, normal = contactNormal } }; } }
        public ContactPoint GetContact(int index) { return contacts[index]; }
    }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Collider collider;
        public Transform transform { get { return collider == null ? null : collider.transform; } }
        public Rigidbody rigidbody { get { return collider == null ? null : collider.attachedRigidbody; } }
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        public static bool queriesHitTriggers = true;
        public const int DefaultRaycastLayers = ~(1 << 2);
        public const int AllLayers = ~0;
        static HashSet<(Collider, Collider)> triggerPairs = new HashSet<(Collider, Collider)>();
        static HashSet<(Collider, Collider)> contactPairs = new HashSet<(Collider, Collider)>();
        static readonly HashSet<(Collider, Collider)> ignored = new HashSet<(Collider, Collider)>();

        internal static void Reset()
        {
            gravity = new Vector3(0, -9.81f, 0); queriesHitTriggers = true;
            triggerPairs.Clear(); contactPairs.Clear(); ignored.Clear();
            LayerMask.ResetNames();
        }

        public static void IgnoreCollision(Collider a, Collider b, bool ignore = true)
        {
            if (ignore) { ignored.Add((a, b)); ignored.Add((b, a)); } else { ignored.Remove((a, b)); ignored.Remove((b, a)); }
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
                if (b.useGravity) b.velocity += gravity * dt;
                b.velocity += b.force * dt;
                b.force = Vector3.zero;
                if (b.drag > 0) b.velocity *= Math.Max(0f, 1f - b.drag * dt);
                Vector3 v = b.velocity;
                RigidbodyConstraints k = b.constraints;
                if ((k & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0;
                if ((k & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0;
                if ((k & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0;
                b.velocity = v;
                b.transform.position += v * dt;
            }

            // Each collider's shape, computed once a step; a moving body's shapes again after it was pushed.
            var shapes = new Dictionary<Collider, Shape>();
            foreach (Collider c in colliders) shapes[c] = new Shape(c, bodyOf[c]);
            var touching = new HashSet<(Collider, Collider)>();
            var collisionInfo = new Dictionary<(Collider, Collider), Collision>();
            var solids = colliders.Where(c => !c.isTrigger).ToList();
            foreach (Collider a in solids)
            {
                Rigidbody ba = bodyOf[a];
                if (ba == null || ba.isKinematic) continue;
                foreach (Collider b in solids)
                {
                    Rigidbody bb = bodyOf[b];
                    if (a == b || bb == ba || ignored.Contains((a, b)) || !a.Active || !b.Active) continue;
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
                    var key = Order(a, b);
                    if (touching.Add(key))
                    {
                        Vector3 rel = ba.velocity - (bb == null ? Vector3.zero : bb.velocity);
                        collisionInfo[key] = new Collision { relative = rel, contactPoint = B.ClosestPoint(A.center), contactNormal = push.normalized };
                    }
                }
            }
            foreach (var key in touching.Where(k => !contactPairs.Contains(k)).ToList())
            {
                Collision info = collisionInfo[key];
                SendPair(key.Item1, "OnCollisionEnter", new Collision { other = key.Item2, relative = info.relative, contactPoint = info.contactPoint, contactNormal = info.contactNormal });
                SendPair(key.Item2, "OnCollisionEnter", new Collision { other = key.Item1, relative = -info.relative, contactPoint = info.contactPoint, contactNormal = -info.contactNormal });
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

        static (Collider, Collider) Order(Collider a, Collider b) { return a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a); }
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

        static bool Hits(Collider c, int layerMask, QueryTriggerInteraction q)
        {
            if ((layerMask & (1 << c.gameObject.layer)) == 0) return false;
            if (!c.isTrigger) return true;
            return q == QueryTriggerInteraction.Collide || (q == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return AllColliders().Where(c => Hits(c, layerMask, queryTriggerInteraction) && SphereHits(c, position, radius)).ToArray();
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Raycast(origin, direction, out RaycastHit _, maxDistance, layerMask, queryTriggerInteraction);
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            hitInfo = default(RaycastHit);
            Vector3 dir = direction.normalized;
            float best = maxDistance;
            bool found = false;
            foreach (Collider c in AllColliders())
            {
                if (!Hits(c, layerMask, queryTriggerInteraction)) continue;
                if (RayHit(c, origin, dir, out float t, out Vector3 n) && t <= best)
                {
                    best = t; found = true;
                    hitInfo = new RaycastHit { collider = c, distance = t, point = origin + dir * t, normal = n };
                }
            }
            return found;
        }
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            Vector3 dir = direction.normalized;
            var hits = new List<RaycastHit>();
            foreach (Collider c in AllColliders())
                if (Hits(c, layerMask, queryTriggerInteraction) && RayHit(c, origin, dir, out float t, out Vector3 n) && t <= maxDistance)
                    hits.Add(new RaycastHit { collider = c, distance = t, point = origin + dir * t, normal = n });
            return hits.ToArray();
        }

        // Where the ray enters the collider's shape; a ray that starts inside does not hit it (as in Unity).
        static bool RayHit(Collider c, Vector3 o, Vector3 d, out float t, out Vector3 normal)
        {
            Bounds b = c.bounds;
            t = 0; normal = Vector3.zero;
            if (c.IsSphere)
            {
                float r = c.WorldRadius;
                Vector3 m = o - b.center;
                float bb = Vector3.Dot(m, d), cc = Vector3.Dot(m, m) - r * r;
                if (cc <= 0) return false;
                float disc = bb * bb - cc;
                if (bb > 0 || disc < 0) return false;
                t = -bb - (float)Math.Sqrt(disc);
                normal = (o + d * t - b.center).normalized;
                return true;
            }
            if (b.Contains(o)) return false;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            int axis = 0;
            float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z }, mns = { b.min.x, b.min.y, b.min.z }, mxs = { b.max.x, b.max.y, b.max.z };
            for (int i = 0; i < 3; i++)
            {
                float oi = os[i], di = ds[i], mn = mns[i], mx = mxs[i];
                if (Math.Abs(di) < 1e-8f) { if (oi < mn || oi > mx) return false; continue; }
                float t1 = (mn - oi) / di, t2 = (mx - oi) / di;
                if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
                if (t1 > tmin) { tmin = t1; axis = i; }
                tmax = Math.Min(tmax, t2);
                if (tmin > tmax) return false;
            }
            if (tmin < 0) return false;
            t = tmin;
            float sign = ds[axis] > 0 ? -1 : 1;
            normal = axis == 0 ? new Vector3(sign, 0, 0) : axis == 1 ? new Vector3(0, sign, 0) : new Vector3(0, 0, sign);
            return true;
        }
    }
}
