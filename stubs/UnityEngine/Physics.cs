// Stand-in for UnityEngine physics (Unity engine): Ray, Plane, RaycastHit, LayerMask, Raycast against box colliders, colliders' bounds, a simple rigid-body tumble.
using System;

namespace UnityEngine
{
    public struct Ray
    {
        public Vector3 origin;
        Vector3 m_Direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; m_Direction = direction.normalized; }
        public Vector3 direction { get => m_Direction; set => m_Direction = value.normalized; }
        public Vector3 GetPoint(float distance) => origin + m_Direction * distance;
    }

    public struct Plane
    {
        public Vector3 normal;
        public float distance;
        public Plane(Vector3 inNormal, Vector3 inPoint) { normal = inNormal.normalized; distance = -Vector3.Dot(normal, inPoint); }

        /// <summary>Distance along the ray to the plane; false when parallel or behind the origin.</summary>
        public bool Raycast(Ray ray, out float enter)
        {
            float d = Vector3.Dot(ray.direction, normal);
            float n = -Vector3.Dot(ray.origin, normal) - distance;
            if (Math.Abs(d) < 1e-6f) { enter = 0; return false; }
            enter = n / d;
            return enter > 0;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Collider collider { get; internal set; }
        public Transform transform => collider?.transform;
    }

    [Serializable]
    public struct LayerMask
    {
        [SerializeField] int m_Mask;
        public int value { get => m_Mask; set => m_Mask = value; }
        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int mask) => new LayerMask { m_Mask = mask };
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        /// <summary>The nearest enabled collider on an active object in layerMask that the ray meets within maxDistance.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = default;
            float best = maxDistance;
            bool found = false;
            foreach (var go in Engine.Objects.ToArray())
            {
                if (!go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0) continue;
                foreach (var col in go.GetComponents<Collider>())
                    if (col.enabled && col.Intersect(ray, out float t) && t <= best)
                    {
                        best = t; found = true;
                        hitInfo = new RaycastHit { point = ray.GetPoint(t), distance = t, collider = col };
                    }
            }
            return found;
        }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
        /// <summary>
        /// Only BoxCollider overrides this, so rays and FindFloor pass through every other collider
        /// type. In Unity, sphere, capsule and mesh colliders are hit too.
        /// </summary>
        internal virtual bool Intersect(Ray ray, out float distance) { distance = 0; return false; }
    }

    /// <summary>A box of size around center in the object's local space, scaled and turned with its transform; scaled to nothing it is hit by no ray.</summary>
    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        public override Bounds bounds => Bounds.OfLocalBox(transform, center, size);

        internal override bool Intersect(Ray ray, out float distance)
        {
            distance = 0;
            Vector3 scale = transform.lossyScale;
            if (scale.x == 0 || scale.y == 0 || scale.z == 0) return false;
            Vector3 o = transform.InverseTransformPoint(ray.origin);
            Vector3 d = transform.InverseTransformPoint(ray.origin + ray.direction) - o;
            Vector3 min = center - size / 2, max = center + size / 2;
            // tMin starts at 0, so a ray whose origin is inside the box hits it at distance 0.
            // Unity's Physics.Raycast does not report colliders that the ray starts inside.
            float tMin = 0, tMax = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-9f)
                {
                    if (o[i] < min[i] || o[i] > max[i]) return false;
                    continue;
                }
                float t1 = (min[i] - o[i]) / d[i], t2 = (max[i] - o[i]) / d[i];
                if (t1 > t2) (t1, t2) = (t2, t1);
                tMin = Math.Max(tMin, t1); tMax = Math.Min(tMax, t2);
                if (tMin > tMax) return false;
            }
            distance = tMin;
            return true;
        }
    }

    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    /// <summary>
    /// A unit-mass box that falls, bounces on the first collider below it (or the height it was let go at),
    /// slows by friction while on it, and settles with a face up; angular speed is capped at 7 rad/s as in Unity.
    /// </summary>
    public class Rigidbody : Component
    {
        /// <summary>
        /// Gravity here is fixed. Unity reads Physics.gravity and skips bodies whose useGravity is
        /// off.
        /// </summary>
        const float MaxAngularVelocity = 7f, Gravity = -9.81f;
        [NonSerialized] float m_Floor = float.NaN;
        bool m_Kinematic;

        public float mass { get; set; } = 1f;
        [field: NonSerialized] public Vector3 linearVelocity { get; set; }
        [field: NonSerialized] public Vector3 angularVelocity { get; set; }
        public bool isKinematic
        {
            get => m_Kinematic;
            set { m_Kinematic = value; m_Floor = float.NaN; }
        }

        /// <summary>
        /// Acceleration falls to the last branch, so it is divided by mass, and Force uses
        /// Time.deltaTime. Unity applies Acceleration without mass and uses the fixed time step for
        /// both modes.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
            => linearVelocity += mode == ForceMode.Impulse ? force / mass : mode == ForceMode.VelocityChange ? force : force * Time.deltaTime / mass;

        /// <summary>Torque over a unit cube's inertia (mass / 6).</summary>
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            Vector3 w = angularVelocity + (mode == ForceMode.Impulse ? torque * 6f / mass : mode == ForceMode.VelocityChange ? torque : torque * 6f * Time.deltaTime / mass);
            angularVelocity = w.magnitude > MaxAngularVelocity ? w.normalized * MaxAngularVelocity : w;
        }

        internal static void Simulate(float dt)
        {
            foreach (var go in Engine.Objects.ToArray())
                if (go.activeInHierarchy)
                    foreach (var rb in go.GetComponents<Rigidbody>())
                        if (!rb.m_Kinematic) rb.Step(dt);
        }

        float FindFloor()
        {
            float half = transform.lossyScale.y / 2;
            var down = new Ray(transform.position, Vector3.down);
            float best = float.PositiveInfinity;
            foreach (var go in Engine.Objects)
                if (go.activeInHierarchy && !go.transform.IsChildOf(transform))
                    foreach (var col in go.GetComponents<Collider>())
                        if (col.enabled && !col.isTrigger && col.Intersect(down, out float t) && t < best) best = t;
            return (best < float.PositiveInfinity ? transform.position.y - best : transform.position.y - half) + half;
        }

        void Step(float dt)
        {
            // The floor is measured once and kept until isKinematic is set, so colliders moved or
            // added beneath later are not seen. Unity checks contacts on every step.
            if (float.IsNaN(m_Floor)) m_Floor = FindFloor();
            Vector3 v = linearVelocity + new Vector3(0, Gravity * dt, 0), w = angularVelocity;
            Vector3 p = transform.position + v * dt;
            if (w.sqrMagnitude > 0) transform.rotation = Quaternion.AngleAxis(w.magnitude * dt * Mathf.Rad2Deg, w) * transform.rotation;
            if (p.y <= m_Floor)
            {
                p.y = m_Floor;
                v = new Vector3(v.x, v.y < -1f ? -v.y * 0.3f : 0, v.z) * Math.Max(0, 1 - 4 * dt);
                w *= Math.Max(0, 1 - 2.5f * dt);
                if (w.magnitude < 2f) SettleFaceUp(dt, ref w);
                if (v.magnitude < 0.05f) v = Vector3.zero;
            }
            transform.position = p;
            linearVelocity = v;
            angularVelocity = w;
        }

        /// <summary>Tips the box toward the local axis nearest to world up and stops it turning once flat.</summary>
        void SettleFaceUp(float dt, ref Vector3 w)
        {
            Quaternion r = transform.rotation;
            Vector3 best = Vector3.up; float dot = -2;
            foreach (var a in new[] { Vector3.up, Vector3.down, Vector3.right, Vector3.left, Vector3.forward, Vector3.back })
            {
                float d = Vector3.Dot(r * a, Vector3.up);
                if (d > dot) { dot = d; best = r * a; }
            }
            float angle = (float)Math.Acos(Mathf.Clamp(dot, -1, 1)) * Mathf.Rad2Deg;
            Vector3 axis = Vector3.Cross(best, Vector3.up);
            if (angle < 0.5f || axis.sqrMagnitude < 1e-12f)
            {
                if (axis.sqrMagnitude >= 1e-12f) transform.rotation = Quaternion.AngleAxis(angle, axis) * r;
                w = Vector3.zero;
                return;
            }
            transform.rotation = Quaternion.AngleAxis(Math.Min(angle, Math.Max(angle * 8 * dt, 0.5f)), axis) * r;
            w *= 0.5f;
        }
    }
}
