// Stand-in for Unity 4.6's physics: Physics (raycasts and contact messages of the oriented boxes), Rigidbody, Collider, BoxCollider, Collision, RaycastHit.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }
    public enum RigidbodyInterpolation { None = 0, Interpolate = 1 }
    public enum CollisionDetectionMode { Discrete = 0, ContinuousDynamic = 2 }
    public sealed class PhysicMaterial : Object { }

    public struct ContactPoint
    {
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; internal set; }
        public Rigidbody rigidbody { get { return collider != null ? collider.Body() : null; } }
        public Transform transform { get { Rigidbody r = rigidbody; return r != null ? r.transform : collider != null ? collider.transform : null; } }
    }

    public class Collision
    {
        internal Collider other;
        public Rigidbody rigidbody { get { return other.Body(); } }
        public Transform transform { get { Rigidbody r = rigidbody; return r != null ? r.transform : other.transform; } }
        public GameObject gameObject { get { return transform.gameObject; } }
        public ContactPoint[] contacts { get; internal set; }
    }

    public class Collider : Component
    {
        bool on = true;
        public bool enabled { get { return on; } set { on = value; } }
        public bool isTrigger { get; set; }
        public Bounds bounds { get { Vector3 a, b; WorldBox(out a, out b); return new Bounds((a + b) * 0.5f, b - a); } }
        /// <summary>
        /// Any collider other than BoxCollider counts as a unit cube at its transform here, and
        /// raycasts and contacts treat every collider as a box, whereas Unity uses each collider's
        /// own shape.
        /// </summary>
        internal virtual Vector3 BoxCenter { get { return Vector3.zero; } }
        internal virtual Vector3 BoxSize { get { return Vector3.one; } }
        internal void WorldBox(out Vector3 min, out Vector3 max) { Physics.Box(transform, BoxCenter, BoxSize, out min, out max); }
        // the turned box: its centre and half-edge vectors in the world
        internal Vector3 OrientedBox(Vector3[] half)
        {
            Vector3 c = transform.TransformPoint(BoxCenter);
            for (int k = 0; k < 3; k++) half[k] = transform.TransformPoint(BoxCenter + Physics.Unit(k, BoxSize[k] * 0.5f)) - c;
            return c;
        }
        internal Rigidbody Body()
        {
            for (Transform t = transform; t != null; t = t.parent) { Rigidbody r = t.GetComponent<Rigidbody>(); if (r != null) return r; }
            return null;
        }
    }

    public sealed class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        internal override Vector3 BoxCenter { get { return center; } }
        internal override Vector3 BoxSize { get { return size; } }
    }

    public sealed class Rigidbody : Component
    {
        Vector3 accel, dv, angAccel, dw;
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public float mass { get; set; } = 1f;
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
        public CollisionDetectionMode collisionDetectionMode { get; set; }
        /// <summary>
        /// Stays at the local origin unless set, whereas Unity computes it from the attached
        /// colliders.
        /// </summary>
        public Vector3 centerOfMass { get; set; }
        public Quaternion inertiaTensorRotation { get; set; } = Quaternion.identity;
        /// <summary>
        /// One on each axis unless set, with an identity rotation, whereas Unity derives both from
        /// the colliders and the mass.
        /// </summary>
        public Vector3 inertiaTensor { get; set; } = Vector3.one;
        public float maxAngularVelocity { get; set; } = 7f;
        public RigidbodyInterpolation interpolation { get; set; }
        Vector3 Com { get { return transform.position + transform.rotation * centerOfMass; } }

        /// <summary>
        /// Does nothing, as bodies never sleep here.
        /// </summary>
        public void WakeUp() { }
        public void AddForce(Vector3 force, ForceMode mode) { Add(ref accel, ref dv, force, force * (1f / mass), mode); }
        public void AddTorque(Vector3 torque, ForceMode mode)
        {
            Quaternion q = transform.rotation * inertiaTensorRotation;
            Vector3 l = Quaternion.Inverse(q) * torque, i = inertiaTensor;
            Add(ref angAccel, ref dw, torque, q * new Vector3(i.x > 0 ? l.x / i.x : 0, i.y > 0 ? l.y / i.y : 0, i.z > 0 ? l.z / i.z : 0), mode);
        }
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode)
        {
            AddForce(force, mode);
            AddTorque(Vector3.Cross(position - Com, force), mode);
        }
        public Vector3 GetPointVelocity(Vector3 worldPoint) { return velocity + Vector3.Cross(angularVelocity, worldPoint - Com); }

        static void Add(ref Vector3 steady, ref Vector3 instant, Vector3 raw, Vector3 perMass, ForceMode mode)
        {
            if (mode == ForceMode.Force) steady += perMass;
            else if (mode == ForceMode.Acceleration) steady += raw;
            else if (mode == ForceMode.Impulse) instant += perMass;
            else instant += raw;
        }

        internal void Step(float dt)
        {
            Vector3 v = velocity + dv + (accel + (useGravity ? Physics.gravity : Vector3.zero)) * dt;
            Vector3 w = angularVelocity + dw + angAccel * dt;
            accel = dv = angAccel = dw = Vector3.zero;
            if (isKinematic) return;
            v = v * (1f / (1f + drag * dt));
            w = w * (1f / (1f + angularDrag * dt));
            float wm = w.magnitude;
            if (wm > maxAngularVelocity) { w = w * (maxAngularVelocity / wm); wm = maxAngularVelocity; }
            velocity = v;
            angularVelocity = w;
            Transform t = transform;
            Vector3 c = Com;
            Quaternion q = wm > 0f ? Quaternion.AngleAxis(wm * dt * Mathf.Rad2Deg, w) : Quaternion.identity;
            Vector3 p = c + v * dt + q * (t.position - c);
            t.rotation = q * t.rotation;
            t.position = p;
        }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
        static Dictionary<(Collider, Collider), bool> touching = new Dictionary<(Collider, Collider), bool>(new PairComparer());

        sealed class PairComparer : IEqualityComparer<(Collider, Collider)>
        {
            public bool Equals((Collider, Collider) a, (Collider, Collider) b) { return ReferenceEquals(a.Item1, b.Item1) && ReferenceEquals(a.Item2, b.Item2); }
            public int GetHashCode((Collider, Collider) p) { return RuntimeHelpers.GetHashCode(p.Item1) * 31 + RuntimeHelpers.GetHashCode(p.Item2); }
        }

        internal static void ResetState()
        {
            gravity = new Vector3(0f, -9.81f, 0f);
            touching.Clear();
        }

        internal static Vector3 Unit(int k, float s) { return k == 0 ? new Vector3(s, 0, 0) : k == 1 ? new Vector3(0, s, 0) : new Vector3(0, 0, s); }

        internal static void Box(Transform t, Vector3 center, Vector3 size, out Vector3 min, out Vector3 max)
        {
            min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
            max = -min;
            for (int i = 0; i < 8; i++)
            {
                Vector3 p = t.TransformPoint(center + Vector3.Scale(size, new Vector3((i & 1) - 0.5f, ((i >> 1) & 1) - 0.5f, ((i >> 2) & 1) - 0.5f)));
                min = new Vector3(Math.Min(min.x, p.x), Math.Min(min.y, p.y), Math.Min(min.z, p.z));
                max = new Vector3(Math.Max(max.x, p.x), Math.Max(max.y, p.y), Math.Max(max.z, p.z));
            }
        }

        public static bool Linecast(Vector3 start, Vector3 end)
        {
            RaycastHit hit;
            return Raycast(start, end - start, out hit, (end - start).magnitude, DefaultRaycastLayers);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
        {
            hitInfo = default(RaycastHit);
            float len = direction.magnitude, best = distance;
            if (len == 0f) return false;
            Vector3 d = direction * (1f / len);
            bool found = false;
            Vector3[] half = new Vector3[3];
            foreach (Collider c in Engine.Components<Collider>())
            {
                if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                // the slabs of the turned box, each between its faces along one of its own axes
                Vector3 at = origin - c.OrientedBox(half);
                float tin = float.NegativeInfinity, tout = float.PositiveInfinity;
                Vector3 n = Vector3.zero;
                bool miss = false;
                for (int k = 0; k < 3 && !miss; k++)
                {
                    Vector3 axis = c.transform.rotation * Unit(k, 1f);
                    float h = Math.Abs(Vector3.Dot(half[k], axis));
                    float o = Vector3.Dot(at, axis), dk = Vector3.Dot(d, axis);
                    if (Math.Abs(dk) < 1e-12f) { miss = o < -h || o > h; continue; }
                    float t1 = (-h - o) / dk, t2 = (h - o) / dk;
                    if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
                    if (t1 > tin) { tin = t1; n = dk > 0 ? -axis : axis; }
                    tout = Math.Min(tout, t2);
                    miss = tin > tout;
                }
                if (miss || tin < 0f || tin > best) continue;
                best = tin;
                found = true;
                hitInfo = new RaycastHit { point = origin + d * tin, normal = n, distance = tin, collider = c };
            }
            return found;
        }

        internal static void Simulate(float dt)
        {
            // Bodies move only by their own velocities: overlapping colliders get messages but are
            // never pushed apart, whereas Unity resolves the contact and changes the velocities.
            foreach (Rigidbody r in new List<Rigidbody>(Engine.Components<Rigidbody>())) r.Step(dt);
            List<Collider> cols = new List<Collider>();
            foreach (Collider c in Engine.Components<Collider>()) if (c.enabled) cols.Add(c);
            int n = cols.Count;
            Vector3[] lo = new Vector3[n], hi = new Vector3[n], mid = new Vector3[n];
            Vector3[][] half = new Vector3[n][];
            Rigidbody[] body = new Rigidbody[n];
            for (int i = 0; i < n; i++)
            {
                body[i] = cols[i].Body(); half[i] = new Vector3[3]; mid[i] = cols[i].OrientedBox(half[i]);
                // the world bounds of the turned box: its centre plus or minus its half-edges' reach along each axis
                Vector3 reach = new Vector3(Reach(half[i], Vector3.right), Reach(half[i], Vector3.up), Reach(half[i], Vector3.forward));
                lo[i] = mid[i] - reach; hi[i] = mid[i] + reach;
            }
            var now = new Dictionary<(Collider, Collider), bool>(new PairComparer());
            var sends = new List<(int, int, bool, string, Vector3)>();
            for (int i = 0; i < n; i++)
                for (int j = i + 1; j < n; j++)
                {
                    Rigidbody a = body[i], b = body[j];
                    if ((a == null && b == null) || ReferenceEquals(a, b)) continue;
                    bool trig = cols[i].isTrigger || cols[j].isTrigger;
                    if (cols[i].isTrigger && cols[j].isTrigger) continue;
                    if (!trig && (a == null || a.isKinematic) && (b == null || b.isKinematic)) continue;
                    bool apart = false;
                    for (int k = 0; k < 3; k++) apart |= lo[i][k] > hi[j][k] || lo[j][k] > hi[i][k];
                    Vector3 normal;
                    if (apart || !Overlap(mid[i], half[i], mid[j], half[j], out normal)) continue;
                    var key = (cols[i], cols[j]);
                    now[key] = trig;
                    bool was = touching.ContainsKey(key) || touching.ContainsKey((cols[j], cols[i]));
                    sends.Add((i, j, trig, was ? "Stay" : "Enter", normal));
                }
            var exits = new List<KeyValuePair<(Collider, Collider), bool>>();
            foreach (var p in touching)
                if (!now.ContainsKey(p.Key) && !now.ContainsKey((p.Key.Item2, p.Key.Item1)) && Alive(p.Key.Item1) && Alive(p.Key.Item2)) exits.Add(p);
            touching = now;
            foreach (var s in sends)
            {
                Vector3 at = Contact(cols[s.Item1], mid[s.Item1], half[s.Item1], cols[s.Item2], mid[s.Item2], half[s.Item2], s.Item5);
                // Each message carries a single contact point, whereas Unity can report several.
                Send(cols[s.Item1], cols[s.Item2], s.Item3, s.Item4, new[] { new ContactPoint { point = at, normal = s.Item5 } });
                Send(cols[s.Item2], cols[s.Item1], s.Item3, s.Item4, new[] { new ContactPoint { point = at, normal = -s.Item5 } });
            }
            foreach (var e in exits)
            {
                Send(e.Key.Item1, e.Key.Item2, e.Value, "Exit", new ContactPoint[0]);
                Send(e.Key.Item2, e.Key.Item1, e.Value, "Exit", new ContactPoint[0]);
            }
        }

        static bool Alive(Collider c) { return c != null && c.enabled && c.gameObject.activeInHierarchy; }

        // Separating axes of two turned boxes: their 3 + 3 face normals and the 9 cross products of their edges.
        // Touching when no axis separates them; the normal is the axis of least overlap, pointing from b to a.
        static bool Overlap(Vector3 ca, Vector3[] ea, Vector3 cb, Vector3[] eb, out Vector3 normal)
        {
            normal = Vector3.zero;
            float least = float.MaxValue;
            Vector3 d = ca - cb;
            for (int i = 0; i < 15; i++)
            {
                Vector3 l = i < 3 ? Vector3.Cross(ea[(i + 1) % 3], ea[(i + 2) % 3]) : i < 6 ? Vector3.Cross(eb[(i + 1) % 3], eb[(i + 2) % 3]) : Vector3.Cross(ea[(i - 6) / 3], eb[i % 3]);
                float m = l.magnitude;
                if (m < 1e-6f) continue;
                l = l * (1f / m);
                float dl = Vector3.Dot(d, l), over = Reach(ea, l) + Reach(eb, l) - Math.Abs(dl);
                if (over < 0f) return false;
                if (over < least) { least = over; normal = dl < 0f ? -l : l; }
            }
            return true;
        }
        static float Reach(Vector3[] e, Vector3 l) { return Math.Abs(Vector3.Dot(e[0], l)) + Math.Abs(Vector3.Dot(e[1], l)) + Math.Abs(Vector3.Dot(e[2], l)); }

        // The contact point: the corner, edge or face middle that one box drives deepest into the other (a's, else b's, else between them).
        static Vector3 Contact(Collider a, Vector3 ca, Vector3[] ea, Collider b, Vector3 cb, Vector3[] eb, Vector3 n)
        {
            Vector3 pa = Deepest(ca, ea, -n), pb = Deepest(cb, eb, n);
            return Inside(b, pa) ? pa : Inside(a, pb) ? pb : (pa + pb) * 0.5f;
        }
        static Vector3 Deepest(Vector3 c, Vector3[] e, Vector3 dir)
        {
            for (int k = 0; k < 3; k++)
            {
                float s = Vector3.Dot(e[k], dir);
                if (Math.Abs(s) > 1e-3f * e[k].magnitude) c += s > 0f ? e[k] : -e[k];
            }
            return c;
        }
        static bool Inside(Collider c, Vector3 p)
        {
            Vector3 l = c.transform.InverseTransformPoint(p) - c.BoxCenter, h = c.BoxSize * 0.5f;
            return Math.Abs(l.x) <= Math.Abs(h.x) + 1e-4f && Math.Abs(l.y) <= Math.Abs(h.y) + 1e-4f && Math.Abs(l.z) <= Math.Abs(h.z) + 1e-4f;
        }

        static void Send(Collider self, Collider other, bool trig, string kind, ContactPoint[] contacts)
        {
            object arg = trig ? (object)other : new Collision { other = other, contacts = contacts };
            string method = (trig ? "OnTrigger" : "OnCollision") + kind;
            GameObject go = self.gameObject;
            Engine.Message(go, method, arg);
            Rigidbody r = self.Body();
            if (r != null && !ReferenceEquals(r.gameObject, go)) Engine.Message(r.gameObject, method, arg);
        }
    }
}
