// Stand-in for the engine's physics: Euler-integrated rigidbodies, plain joints, sphere/box overlap tests and the contact messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode { Force, Impulse, VelocityChange }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct RaycastHit
    {
        public float distance;
    }

    public struct ContactPoint { public Vector3 point, normal; }

    /// <summary>What one side of a contact is told about the other side.</summary>
    public class Collision
    {
        public ContactPoint[] contacts;
        public Vector3 relativeVelocity;
        public Collider collider;
        public Rigidbody rigidbody { get { return collider.attachedRigidbody; } }
        public GameObject gameObject { get { return collider.gameObject; } }
    }

    public abstract class Collider : Component
    {
        private static int ids;
        [NonSerialized] internal readonly int id = ++ids;
        public bool isTrigger;
        protected Collider() { Physics.colliders.Add(this); }
        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center, size = new Vector3(1f, 1f, 1f);
    }

    public class Rigidbody : Component
    {
        private const float AngularDrag = 0.05f;
        public float mass = 1f;
        [NonSerialized] public Vector3 velocity, angularVelocity;
        private Vector3 accel, angularAccel;

        public Rigidbody() { Physics.bodies.Add(this); }

        /// <summary>Force acts over the next step; Impulse and VelocityChange at once.</summary>
        private void Add(ref Vector3 rate, ref Vector3 now, Vector3 v, ForceMode mode)
        {
            if (mode != ForceMode.VelocityChange) v /= Mathf.Max(mass, 1e-6f);
            if (mode == ForceMode.Force) rate += v;
            else now += v;
        }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) { Add(ref accel, ref velocity, force, mode); }
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) { Add(ref angularAccel, ref angularVelocity, torque, mode); }
        public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force) { AddTorque(transform.TransformDirection(torque), mode); }
        /// <summary>
        /// Sets the position at once, whereas the engine moves the body there during the next
        /// physics step.
        /// </summary>
        public void MovePosition(Vector3 position) { transform.position = position; }

        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
        {
            AddForce(force, mode);
            AddTorque(Vector3.Cross(position - transform.position, force), mode);
        }

        /// <summary>Falls off linearly to the radius; the upwards modifier moves the centre down.</summary>
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
        {
            float distance = (transform.position - explosionPosition).magnitude;
            if (explosionRadius > 0f && distance > explosionRadius) return;
            var dir = transform.position - explosionPosition + Vector3.up * upwardsModifier;
            AddForce((dir.sqrMagnitude < 1e-8f ? Vector3.up : dir.normalized) * explosionForce * (explosionRadius > 0f ? 1f - distance / explosionRadius : 1f), mode);
        }

        internal void Integrate(float dt)
        {
            // No gravity is applied. The engine's bodies fall by default because useGravity starts
            // on.
            velocity += accel * dt;
            transform.position += velocity * dt;
            var w = angularVelocity = (angularVelocity + angularAccel * dt) * Mathf.Clamp01(1f - AngularDrag * dt);
            if (w.sqrMagnitude > 1e-12f) transform.rotation = Quaternion.AngleAxis(w.magnitude * dt * Mathf.Rad2Deg, w.normalized) * transform.rotation;
            accel = angularAccel = Vector3.zero;
        }
    }

    /// <summary>Holds its body at the pose it had relative to connectedBody (or to the world) when connected.</summary>
    public class Joint : Component
    {
        [SerializeField] private Rigidbody m_ConnectedBody;
        public Vector3 connectedAnchor;
        public float breakForce = float.PositiveInfinity;
        [NonSerialized] internal bool posed, broken;
        private Rigidbody poseBody;
        private Vector3 relPosition;
        private Quaternion relRotation;

        public Joint() { Physics.joints.Add(this); }

        public Rigidbody connectedBody
        {
            get { return m_ConnectedBody; }
            set { m_ConnectedBody = value; if (gameObject != null) TakePose(); }
        }

        internal Rigidbody body { get { return GetComponent<Rigidbody>(); } }

        private void TakePose()
        {
            posed = true;
            poseBody = m_ConnectedBody;
            var inv = Quaternion.Inverse(poseBody ? poseBody.transform.rotation : Quaternion.identity);
            relPosition = inv * (transform.position - (poseBody ? poseBody.transform.position : Vector3.zero));
            relRotation = inv * transform.rotation;
        }

        internal virtual void Apply(float dt)
        {
            if (!posed || poseBody != m_ConnectedBody) TakePose();
            var other = m_ConnectedBody;
            var rot = other ? other.transform.rotation : Quaternion.identity;
            transform.position = (other ? other.transform.position : Vector3.zero) + rot * relPosition;
            transform.rotation = rot * relRotation;
            var b = body;
            if (!b) return;
            b.velocity = other ? other.velocity : Vector3.zero;
            b.angularVelocity = other ? other.angularVelocity : Vector3.zero;
        }
    }

    public class FixedJoint : Joint { }

    /// <summary>
    /// This behaves exactly like FixedJoint here, holding its pose. The engine's ConfigurableJoint
    /// starts with all its linear and angular motions free.
    /// </summary>
    public class ConfigurableJoint : Joint { }

    /// <summary>Pulls its body back toward the connected anchor when farther than maxDistance.</summary>
    public class SpringJoint : Joint
    {
        public float spring = 10f, damper = 0.2f, maxDistance;

        internal override void Apply(float dt)
        {
            var b = body;
            var other = connectedBody;
            var offset = transform.position - (other ? other.transform.TransformPoint(connectedAnchor) : connectedAnchor);
            float distance = offset.magnitude;
            if (!b || distance <= maxDistance) return;
            var dir = offset / distance;
            float speed = Vector3.Dot(b.velocity - (other ? other.velocity : Vector3.zero), dir);
            var impulse = dir * -(spring * (distance - maxDistance) + damper * speed) * dt;
            b.velocity += impulse / Mathf.Max(b.mass, 1e-6f);
            if (other) other.velocity -= impulse / Mathf.Max(other.mass, 1e-6f);
        }
    }

    /// <summary>Registries, queries and the fixed step that the host runs after FixedUpdate.</summary>
    public static class Physics
    {
        internal static readonly List<Collider> colliders = new List<Collider>();
        internal static readonly List<Rigidbody> bodies = new List<Rigidbody>();
        internal static readonly List<Joint> joints = new List<Joint>();
        private static readonly HashSet<long> ignored = new HashSet<long>();
        private static Dictionary<long, Collider[]> contacts = new Dictionary<long, Collider[]>();

        internal static void ResetState()
        {
            colliders.Clear(); bodies.Clear(); joints.Clear(); ignored.Clear(); contacts.Clear();
        }

        private static long Key(Collider a, Collider b) { return ((long)Math.Min(a.id, b.id) << 32) | (uint)Math.Max(a.id, b.id); }

        public static void IgnoreCollision(Collider collider1, Collider collider2) { ignored.Add(Key(collider1, collider2)); }

        private static bool Live(Component c) { return c && c.gameObject != null && c.gameObject.activeInHierarchy; }

        private static List<T> LiveOf<T>(List<T> list) where T : Component
        {
            list.RemoveAll(c => !c);
            return list.FindAll(c => Live(c) && !(c is Joint j && j.broken));
        }

        /// <summary>World centre, and radius (spheres) or half size (boxes, axis-aligned).</summary>
        private static bool Shape(Collider c, out Vector3 center, out float radius, out Vector3 half)
        {
            var s = c as SphereCollider;
            var box = c as BoxCollider;
            // Only the centre offset follows the rotation. Boxes stay axis-aligned and neither
            // shape is scaled by the transform, whereas the engine orients boxes and scales both
            // shapes with the object.
            center = c.transform.position + c.transform.rotation * (s ? s.center : box.center);
            radius = s ? s.radius : 0f;
            half = s ? Vector3.zero : box.size * 0.5f;
            return s;
        }

        private static Vector3 Clamp(Vector3 p, Vector3 c, Vector3 h)
        {
            return new Vector3(Mathf.Clamp(p.x, c.x - h.x, c.x + h.x), Mathf.Clamp(p.y, c.y - h.y, c.y + h.y), Mathf.Clamp(p.z, c.z - h.z, c.z + h.z));
        }

        /// <summary>Overlap of two colliders; normal points from a to b.</summary>
        private static bool Overlap(Collider a, Collider b, out Vector3 point, out Vector3 normal)
        {
            bool sa = Shape(a, out var ca, out var ra, out var ha), sb = Shape(b, out var cb, out var rb, out var hb);
            point = normal = Vector3.zero;
            if (!sa && sb)
            {
                bool hit = Overlap(b, a, out point, out normal);
                normal = -normal;
                return hit;
            }
            var gap = cb - ca;
            if (sa)
            {
                point = sb ? ca + gap.normalized * ra : Clamp(ca, cb, hb);
                var d = sb ? gap : point - ca;
                if (d.magnitude >= ra + rb) return false;
                normal = d.sqrMagnitude > 1e-12f ? d.normalized : gap.sqrMagnitude > 1e-12f ? gap.normalized : Vector3.up;
                return true;
            }
            var over = new Vector3(ha.x + hb.x - Mathf.Abs(gap.x), ha.y + hb.y - Mathf.Abs(gap.y), ha.z + hb.z - Mathf.Abs(gap.z));
            if (over.x <= 0f || over.y <= 0f || over.z <= 0f) return false;
            normal = over.x <= over.y && over.x <= over.z ? new Vector3(Mathf.Sign(gap.x), 0, 0)
                : over.y <= over.z ? new Vector3(0, Mathf.Sign(gap.y), 0) : new Vector3(0, 0, Mathf.Sign(gap.z));
            point = (Clamp(ca, cb, hb) + Clamp(cb, ca, ha)) * 0.5f;
            return true;
        }

        /// <summary>Bodies joined by a joint do not collide with each other.</summary>
        private static bool Jointed(Rigidbody x, Rigidbody y)
        {
            return x && y && joints.Exists(j => j && !j.broken && (j.body == x && j.connectedBody == y || j.body == y && j.connectedBody == x));
        }

        private static void Send(Collider c, string message, object arg)
        {
            if (Live(c)) c.gameObject.SendMessage(message, arg);
            var body = c ? c.attachedRigidbody : null;
            if (body && body.gameObject != c.gameObject && Live(body)) body.gameObject.SendMessage(message, arg);
        }

        private static Collision Seen(Collider other, Rigidbody self, Rigidbody them, Vector3 point, Vector3 normal)
        {
            var v = (self ? self.velocity : Vector3.zero) - (them ? them.velocity : Vector3.zero);
            return new Collision { collider = other, relativeVelocity = v, contacts = new[] { new ContactPoint { point = point, normal = normal } } };
        }

        internal static void Simulate(float dt)
        {
            foreach (var body in LiveOf(bodies)) body.Integrate(dt);
            foreach (var joint in joints) if (!Live(joint)) joint.posed = false;
            foreach (var joint in LiveOf(joints)) joint.Apply(dt);
            var live = LiveOf(colliders);
            var now = new Dictionary<long, Collider[]>();
            for (int i = 0; i < live.Count; i++)
            {
                for (int j = i + 1; j < live.Count; j++)
                {
                    Collider a = live[i], b = live[j];
                    Rigidbody ba = a.attachedRigidbody, bb = b.attachedRigidbody;
                    long key = Key(a, b);
                    if ((!ba && !bb) || (ba && ba == bb) || ignored.Contains(key) || !Overlap(a, b, out var point, out var normal) || Jointed(ba, bb)) continue;
                    now[key] = new[] { a, b };
                    bool entered = !contacts.ContainsKey(key);
                    if (a.isTrigger || b.isTrigger)
                    {
                        Send(a, entered ? "OnTriggerEnter" : "OnTriggerStay", b);
                        Send(b, entered ? "OnTriggerEnter" : "OnTriggerStay", a);
                        continue;
                    }
                    bool dynA = ba, dynB = bb;
                    if (!dynA && !dynB) continue;
                    Collision forA = Seen(b, ba, bb, point, -normal), forB = Seen(a, bb, ba, point, normal);
                    // Only OnCollisionEnter is sent. OnCollisionStay and OnCollisionExit are never
                    // sent, though the engine sends both.
                    if (entered)
                    {
                        Send(a, "OnCollisionEnter", forA);
                        Send(b, "OnCollisionEnter", forB);
                    }
                    Exchange(ba, dynA, bb, dynB, normal, dt);
                }
            }
            foreach (var pair in contacts)
            {
                if (now.ContainsKey(pair.Key) || !(pair.Value[0].isTrigger || pair.Value[1].isTrigger)) continue;
                Send(pair.Value[0], "OnTriggerExit", pair.Value[1]);
                Send(pair.Value[1], "OnTriggerExit", pair.Value[0]);
            }
            contacts = now;
        }

        /// <summary>Perfectly inelastic along the normal (a to b); static or kinematic sides do not give. Breaks joints past breakForce.</summary>
        private static void Exchange(Rigidbody a, bool dynA, Rigidbody b, bool dynB, Vector3 n, float dt)
        {
            // Contacts change velocity only along the normal. There is no friction and no push
            // apart, so overlapping bodies stay overlapped, where the engine applies friction and
            // separates them.
            float ua = a ? Vector3.Dot(a.velocity, n) : 0f, ub = b ? Vector3.Dot(b.velocity, n) : 0f;
            if (ua <= ub) return;
            float ma = dynA ? Mathf.Max(a.mass, 1e-6f) : 0f, mb = dynB ? Mathf.Max(b.mass, 1e-6f) : 0f;
            float common = !dynA ? ua : !dynB ? ub : (ma * ua + mb * ub) / (ma + mb);
            float force = (dynB ? mb * (common - ub) : ma * (ua - common)) / dt;
            if (dynA) a.velocity += n * (common - ua);
            if (dynB) b.velocity += n * (common - ub);
            foreach (var joint in LiveOf(joints))
            {
                var body = joint.body;
                // Joints break here only through the contact force on their body. The engine
                // compares breakForce with the force the joint itself exerts.
                if (!body || (body != a && body != b) || force <= joint.breakForce) continue;
                joint.broken = true;
                joint.gameObject.SendMessage("OnJointBreak", force);
                Object.Destroy(joint);
            }
        }

        /// <summary>The nearest hit in front of the origin, within maxDistance, on the layers of the mask.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            float? nearest = null;
            foreach (var c in LiveOf(colliders))
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                float t;
                if (Shape(c, out var center, out var radius, out var half))
                {
                    var m = ray.origin - center;
                    float bq = Vector3.Dot(m, ray.direction), cq = m.sqrMagnitude - radius * radius;
                    if (cq <= 0f || bq * bq < cq) continue;
                    t = -bq - Mathf.Sqrt(bq * bq - cq);
                }
                else
                {
                    // Slabs: the latest entry over the three axes, unless it comes after the earliest exit.
                    float far = float.PositiveInfinity;
                    t = float.NegativeInfinity;
                    var o = ray.origin - center;
                    float[] os = { o.x, o.y, o.z }, ds = { ray.direction.x, ray.direction.y, ray.direction.z }, hs = { half.x, half.y, half.z };
                    for (int k = 0; k < 3; k++)
                    {
                        if (Mathf.Abs(ds[k]) < 1e-9f)
                        {
                            if (Mathf.Abs(os[k]) > hs[k]) far = float.NegativeInfinity;
                            continue;
                        }
                        t = Mathf.Max(t, (-Mathf.Sign(ds[k]) * hs[k] - os[k]) / ds[k]);
                        far = Mathf.Min(far, (Mathf.Sign(ds[k]) * hs[k] - os[k]) / ds[k]);
                    }
                    if (t > far) continue;
                }
                if (t > 0f && t <= (nearest ?? maxDistance)) nearest = t;
            }
            hitInfo = new RaycastHit { distance = nearest ?? 0f };
            return nearest.HasValue;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
        {
            return LiveOf(colliders).FindAll(c => (layerMask & (1 << c.gameObject.layer)) != 0
                && (Shape(c, out var center, out var r, out var half) ? center : Clamp(position, center, half)) is Vector3 p
                && (p - position).magnitude < r + radius).ToArray();
        }
    }
}
