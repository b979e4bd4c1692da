// Stand-in for the Unity engine's physics (UnityEngine: Rigidbody2D, Collider2D and its shapes, joints,
// ConstantForce2D, Physics2D queries, Collision2D, Rigidbody). Not Unity: bodies integrate velocity and
// forces each physics step, overlap queries test collider bounds and raycasts the box turned with its
// collider; there is no collision response, and contacts are sent by the host (EngineHost) as the physics
// engine would send them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Bodies move only when Physics2D.Step runs, which integrates each Rigidbody2D and Rigidbody
    /// on every live object; forces and impulses added between steps are summed and cleared there.
    /// Overlap queries and raycasts walk Physics2D.Colliders, which keeps enabled colliders on
    /// objects whose layer is in the mask.
    /// </summary>
    public enum RigidbodyType2D { Dynamic, Kinematic, Static }
    public enum ForceMode2D { Force, Impulse }
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    public class Rigidbody2D : Component
    {
        [SerializeField] RigidbodyType2D m_BodyType;
        [SerializeField] float m_Mass = 1, m_GravityScale = 1, m_LinearDrag;
        Vector2 force, impulse;
        float torque, angularImpulse;

        public RigidbodyType2D bodyType { get => m_BodyType; set => m_BodyType = value; }
        public bool isKinematic { get => m_BodyType == RigidbodyType2D.Kinematic; set => m_BodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; }
        public float mass { get => m_Mass; set => m_Mass = value; }
        public float gravityScale { get => m_GravityScale; set => m_GravityScale = value; }
        public float drag { get => m_LinearDrag; set => m_LinearDrag = value; }
        public Vector2 velocity { get; set; }
        public float angularVelocity { get; set; }
        public float inertia
        {
            get
            {
                var col = GetComponent<Collider2D>();
                if (col == null) return m_Mass;
                var s = col.bounds.size;
                // Inertia comes from the bounds box as a solid rectangle, m(w²+h²)/12, or is the
                // mass with no collider. Unity derives it from the collider shapes: a 1 kg circle
                // of radius 0.5 gives 2/12 ≈ 0.167 here against 0.125 for a disc.
                return Mathf.Max(m_Mass * (s.x * s.x + s.y * s.y) / 12f, 1e-4f);
            }
        }

        public Vector2 position
        {
            get => transform.position;
            set { var p = transform.position; transform.position = new Vector3(value.x, value.y, p.z); }
        }
        public float rotation { get => transform.eulerAngles.z; set => transform.rotation = Quaternion.Euler(0, 0, value); }

        public void AddForce(Vector2 f, ForceMode2D mode = ForceMode2D.Force) { if (mode == ForceMode2D.Force) force += f; else impulse += f; }
        public void AddRelativeForce(Vector2 f, ForceMode2D mode = ForceMode2D.Force) => AddForce(transform.TransformDirection(f), mode);
        public void AddTorque(float t, ForceMode2D mode = ForceMode2D.Force) { if (mode == ForceMode2D.Force) torque += t; else angularImpulse += t; }

        internal void Integrate(float dt)
        {
            if (m_BodyType == RigidbodyType2D.Static) { velocity = Vector2.zero; angularVelocity = 0; }
            else
            {
                if (m_BodyType == RigidbodyType2D.Dynamic)
                {
                    foreach (var cf in GetComponents<ConstantForce2D>())
                        if (cf.enabled) force += cf.force;
                    velocity += (Physics2D.gravity * m_GravityScale + force / m_Mass) * dt + impulse / m_Mass;
                    velocity *= 1f / (1f + m_LinearDrag * dt);
                    angularVelocity += (torque * dt + angularImpulse) / inertia * Mathf.Rad2Deg;
                }
                position += velocity * dt;
                if (angularVelocity != 0) transform.rotation = Quaternion.AngleAxis(angularVelocity * dt, Vector3.forward) * transform.rotation;
            }
            force = impulse = Vector2.zero;
            torque = angularImpulse = 0;
        }
    }

    public class Rigidbody : Component
    {
        [SerializeField] float m_Mass = 1;
        Vector3 angularAcceleration;
        public float mass { get => m_Mass; set => m_Mass = value; }
        public float maxAngularVelocity { get; set; } = 7;
        public Vector3 angularVelocity { get; set; }

        public void AddTorque(Vector3 t, ForceMode mode = ForceMode.Force)
        {
            // Force and Impulse torques are divided by mass here, where Unity divides them by the
            // body's inertia tensor.
            if (mode == ForceMode.Acceleration) angularAcceleration += t;
            else if (mode == ForceMode.Force) angularAcceleration += t / m_Mass;
            else angularVelocity += mode == ForceMode.Impulse ? t / m_Mass : t;
        }
        public void AddRelativeTorque(Vector3 t, ForceMode mode = ForceMode.Force) => AddTorque(transform.TransformDirection(t), mode);

        internal void Integrate(float dt)
        {
            var w = angularVelocity + angularAcceleration * dt;
            angularVelocity = w.magnitude > maxAngularVelocity ? w.normalized * maxAngularVelocity : w;
            angularAcceleration = Vector3.zero;
            if (angularVelocity.sqrMagnitude > 0)
                transform.rotation = Quaternion.AngleAxis(angularVelocity.magnitude * dt * Mathf.Rad2Deg, angularVelocity) * transform.rotation;
        }
    }

    public class ConstantForce2D : Behaviour
    {
        [SerializeField] Vector2 m_Force;
        public Vector2 force { get => m_Force; set => m_Force = value; }
    }

    public class Collider2D : Behaviour
    {
        [SerializeField] bool m_IsTrigger;
        [SerializeField] Vector2 m_Offset;
        public bool isTrigger { get => m_IsTrigger; set => m_IsTrigger = value; }
        public Vector2 offset { get => m_Offset; set => m_Offset = value; }
        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();
        internal virtual Vector2 LocalSize => Vector2.zero;

        // The axis-aligned box around the shape as the transform places it.
        public Bounds bounds
        {
            get
            {
                var h = LocalSize / 2;
                var pts = new[] { new Vector2(-h.x, -h.y), new Vector2(h.x, -h.y), new Vector2(-h.x, h.y), new Vector2(h.x, h.y) }
                    .Select(p => transform.TransformPoint(m_Offset + p)).ToArray();
                float minX = pts.Min(p => p.x), maxX = pts.Max(p => p.x), minY = pts.Min(p => p.y), maxY = pts.Max(p => p.y);
                return new Bounds(new Vector3((minX + maxX) / 2, (minY + maxY) / 2, transform.position.z), new Vector3(maxX - minX, maxY - minY, 0));
            }
        }

        /// <summary>
        /// The point is tested against the bounds box, so points in a circle's or capsule's corners
        /// count as inside, unlike Unity, which tests the shape.
        /// </summary>
        public bool OverlapPoint(Vector2 point) => bounds.Contains(point);

        public int OverlapCollider(ContactFilter2D filter, Collider2D[] results)
        {
            int n = 0;
            var mine = bounds;
            foreach (var other in Physics2D.Colliders(filter.useLayerMask ? filter.layerMask.value : Physics2D.AllLayers))
            {
                if (other == this || (!filter.useTriggers && other.isTrigger)) continue;
                var b = other.bounds;
                // Boxes are compared here, touching edges included, where Unity compares the
                // actual shapes.
                if (b.min.x <= mine.max.x && b.max.x >= mine.min.x && b.min.y <= mine.max.y && b.max.y >= mine.min.y)
                {
                    results[n++] = other;
                    if (n == results.Length) break;
                }
            }
            return n;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        [SerializeField] Vector2 m_Size = Vector2.one;
        public Vector2 size { get => m_Size; set => m_Size = value; }
        internal override Vector2 LocalSize => m_Size;
    }

    public class CircleCollider2D : Collider2D
    {
        [SerializeField] float m_Radius = 0.5f;
        public float radius { get => m_Radius; set => m_Radius = value; }
        internal override Vector2 LocalSize => new Vector2(m_Radius * 2, m_Radius * 2);
    }

    public class CapsuleCollider2D : Collider2D
    {
        [SerializeField] Vector2 m_Size = new Vector2(0.5f, 1);
        public Vector2 size { get => m_Size; set => m_Size = value; }
        internal override Vector2 LocalSize => m_Size;
    }

    public class Joint2D : Behaviour
    {
        [SerializeField] Rigidbody2D m_ConnectedBody;
        [SerializeField] Vector2 m_Anchor, m_ConnectedAnchor;
        [SerializeField] bool m_AutoConfigureConnectedAnchor = true;
        public Rigidbody2D connectedBody { get => m_ConnectedBody; set => m_ConnectedBody = value; }
        public Vector2 anchor { get => m_Anchor; set => m_Anchor = value; }
        public Vector2 connectedAnchor { get => m_ConnectedAnchor; set => m_ConnectedAnchor = value; }
        public bool autoConfigureConnectedAnchor { get => m_AutoConfigureConnectedAnchor; set => m_AutoConfigureConnectedAnchor = value; }
    }

    public class HingeJoint2D : Joint2D { }

    public class DistanceJoint2D : Joint2D
    {
        [SerializeField] float m_Distance = 1;
        [SerializeField] bool m_MaxDistanceOnly;
        public float distance { get => m_Distance; set => m_Distance = value; }
        public bool maxDistanceOnly { get => m_MaxDistanceOnly; set => m_MaxDistanceOnly = value; }
    }

    public class SpringJoint2D : Joint2D { }

    public struct ContactFilter2D
    {
        public LayerMask layerMask;
        public bool useLayerMask, useTriggers;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public Vector2 normal { get; internal set; }
        public float distance { get; internal set; }
        public Rigidbody2D rigidbody => collider != null ? collider.attachedRigidbody : null;
        public Transform transform => collider != null ? collider.transform : null;
        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public struct ContactPoint2D
    {
        public Vector2 point { get; internal set; }
        public Vector2 relativeVelocity { get; internal set; }
        public Collider2D collider { get; internal set; }
    }

    // What a contact tells the object that receives it about the other side.
    public class Collision2D
    {
        // other is the incoming collider, own the receiver's.
        internal Collision2D(Collider2D other, Collider2D own, Vector2 relativeVelocity)
        {
            collider = other;
            this.own = own;
            this.relativeVelocity = relativeVelocity;
            // One contact at the other collider's bounds centre is all that is reported; Unity
            // gives points on the touching surfaces.
            contacts = new[] { new ContactPoint2D { point = other.bounds.center, relativeVelocity = relativeVelocity, collider = other } };
        }
        readonly Collider2D own;
        public Collider2D collider { get; }
        public Rigidbody2D rigidbody => collider.attachedRigidbody;
        public Rigidbody2D otherRigidbody => own.attachedRigidbody;
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
        public Vector2 relativeVelocity { get; }
        public ContactPoint2D[] contacts { get; }
    }

    public static class Physics2D
    {
        public const int AllLayers = -1;
        public const int DefaultRaycastLayers = ~(1 << 2);
        public static Vector2 gravity = new Vector2(0, -9.81f);

        internal static IEnumerable<Collider2D> Colliders(int layerMask) =>
            Engine.LiveObjects().Where(g => (layerMask & (1 << g.layer)) != 0).SelectMany(g => g.GetComponents<Collider2D>()).Where(c => c.enabled);

        /// <summary>
        /// Distance is measured to each collider's bounds box, not to its shape as in Unity.
        /// </summary>
        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers) =>
            Colliders(layerMask).Where(c => Vector2.Distance(c.bounds.ClosestPoint(point), point) <= radius).ToArray();

        public static Collider2D OverlapPoint(Vector2 point, int layerMask = DefaultRaycastLayers) =>
            Colliders(layerMask).FirstOrDefault(c => c.OverlapPoint(point));

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            direction = direction.normalized;
            var best = new RaycastHit2D { distance = float.PositiveInfinity };
            foreach (var c in Colliders(layerMask))
            {
                // Tested in the collider's own frame, so a turned box (a slope) gives its face's normal.
                var tr = c.transform;
                // Circles and capsules are cast as their LocalSize box, unlike Unity, which casts
                // against the round shape.
                Vector2 bMin = c.offset - c.LocalSize / 2, bMax = c.offset + c.LocalSize / 2;
                Vector2 lOrigin = tr.InverseTransformPoint(origin), lDir = tr.InverseTransformVector(direction);
                float tMin = 0, tMax = distance;
                Vector2 normal = -lDir;
                bool hit = true;
                for (int axis = 0; axis < 2 && hit; axis++)
                {
                    float o = axis == 0 ? lOrigin.x : lOrigin.y, d = axis == 0 ? lDir.x : lDir.y;
                    float lo = axis == 0 ? bMin.x : bMin.y, hi = axis == 0 ? bMax.x : bMax.y;
                    if (Math.Abs(d) < 1e-9f) { hit = o >= lo && o <= hi; continue; }
                    float t1 = (lo - o) / d, t2 = (hi - o) / d;
                    var n = axis == 0 ? new Vector2(d > 0 ? -1 : 1, 0) : new Vector2(0, d > 0 ? -1 : 1);
                    if (t1 > t2) (t1, t2) = (t2, t1);
                    if (t1 > tMin) { tMin = t1; normal = n; }
                    tMax = Math.Min(tMax, t2);
                    hit = tMin <= tMax;
                }
                if (hit && tMin < best.distance)
                    best = new RaycastHit2D { collider = c, distance = tMin, point = origin + direction * tMin, normal = ((Vector2)tr.TransformDirection(normal)).normalized };
            }
            return best.collider != null ? best : default;
        }

        internal static void Step(float dt)
        {
            foreach (var g in Engine.LiveObjects())
            {
                foreach (var rb in g.GetComponents<Rigidbody2D>()) rb.Integrate(dt);
                foreach (var rb in g.GetComponents<Rigidbody>()) rb.Integrate(dt);
            }
        }
    }
}
