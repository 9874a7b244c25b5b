// Stand-in for the game engine's physics (UnityEngine), plain: Rigidbody integrates forces and torques at the
// fixed step (gravity, mass, centre of mass, inertia, drag, angular drag, kinematic); a body's colliders stop on
// the scene's static colliders (boxes, spheres, meshes) with impulses and friction, and the contact reaches
// OnCollisionEnter/Stay/Exit; Physics.Raycast tests the scene's colliders. A box or sphere collider added to an
// object with a mesh fits the mesh's bounds, as the engine does.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Supplies the engine's physics types. Beyond the parts noted below, a dynamic body here only
    /// meets static or kinematic colliders. Triggers, joints and wheels are not simulated.
    /// </summary>
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }
    public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }
    public enum CollisionDetectionMode { Discrete, Continuous, ContinuousDynamic, ContinuousSpeculative }
    [Flags] public enum RigidbodyConstraints { None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64, FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126 }
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    public class Rigidbody : Component
    {
        /// <summary>
        /// sleepThreshold, maxDepenetrationVelocity, solverIterations, interpolation and
        /// collisionDetectionMode are stored but never read in this stub, while Unity's solver uses
        /// them.
        /// </summary>
        public float mass = 1f, drag, angularDrag = 0.05f, maxAngularVelocity = 7f, sleepThreshold = 0.005f, maxDepenetrationVelocity = 10f;
        public bool useGravity = true, isKinematic, detectCollisions = true, freezeRotation;
        public Vector3 velocity, angularVelocity;
        public RigidbodyInterpolation interpolation;
        public CollisionDetectionMode collisionDetectionMode;
        public RigidbodyConstraints constraints;
        public int solverIterations = 6;
        Vector3? centerOfMass_, inertiaTensor_;
        public Quaternion inertiaTensorRotation = Quaternion.identity;
        internal Vector3 force, torque;

        public Vector3 centerOfMass { get => centerOfMass_ ?? AutoCenter(); set => centerOfMass_ = value; }
        public Vector3 inertiaTensor { get => inertiaTensor_ ?? AutoInertia(); set => inertiaTensor_ = value; }
        public void ResetCenterOfMass() => centerOfMass_ = null;
        public void ResetInertiaTensor() => inertiaTensor_ = null;
        public Vector3 worldCenterOfMass => transform.TransformPoint(centerOfMass);
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }
        /// <summary>
        /// MovePosition and MoveRotation set the transform at once in this stub, while Unity moves
        /// the body during the next physics step.
        /// </summary>
        public void MovePosition(Vector3 p) => transform.position = p;
        public void MoveRotation(Quaternion q) => transform.rotation = q;
        /// <summary>
        /// In this stub IsSleeping always gives false and WakeUp does nothing. In Unity a body at
        /// rest falls asleep and IsSleeping reports it. Sleep here only zeroes both velocities.
        /// </summary>
        public void Sleep() { velocity = angularVelocity = Vector3.zero; }
        public void WakeUp() { }
        public bool IsSleeping() => false;

        public void AddForce(Vector3 f) => AddForce(f, ForceMode.Force);
        public void AddForce(float x, float y, float z) => AddForce(new Vector3(x, y, z));
        public void AddForce(Vector3 f, ForceMode mode)
        {
            switch (mode)
            {
                case ForceMode.Force: force += f; break;
                case ForceMode.Acceleration: force += f * mass; break;
                case ForceMode.Impulse: velocity += f / mass; break;
                case ForceMode.VelocityChange: velocity += f; break;
            }
        }
        public void AddRelativeForce(Vector3 f) => AddForce(transform.TransformDirection(f));
        public void AddRelativeForce(Vector3 f, ForceMode mode) => AddForce(transform.TransformDirection(f), mode);
        public void AddTorque(Vector3 t) => AddTorque(t, ForceMode.Force);
        public void AddTorque(float x, float y, float z) => AddTorque(new Vector3(x, y, z));
        public void AddTorque(Vector3 t, ForceMode mode)
        {
            switch (mode)
            {
                case ForceMode.Force: torque += t; break;
                case ForceMode.Acceleration: torque += WorldInertia(t); break;
                case ForceMode.Impulse: angularVelocity += InverseInertia(t); break;
                case ForceMode.VelocityChange: angularVelocity += t; break;
            }
        }
        public void AddRelativeTorque(Vector3 t) => AddTorque(transform.TransformDirection(t));
        public void AddRelativeTorque(Vector3 t, ForceMode mode) => AddTorque(transform.TransformDirection(t), mode);
        public void AddForceAtPosition(Vector3 f, Vector3 p) => AddForceAtPosition(f, p, ForceMode.Force);
        public void AddForceAtPosition(Vector3 f, Vector3 p, ForceMode mode)
        {
            AddForce(f, mode);
            AddTorque(Vector3.Cross(p - worldCenterOfMass, f), mode);
        }
        /// <summary>
        /// Here the full force applies anywhere inside the radius, and a radius of zero gives no
        /// force. In Unity the force falls off with distance, and a radius of zero applies the full
        /// force at any distance.
        /// </summary>
        public void AddExplosionForce(float force, Vector3 pos, float radius) { Vector3 d = worldCenterOfMass - pos; if (d.magnitude < radius) AddForce(d.normalized * force); }
        public Vector3 GetPointVelocity(Vector3 worldPoint) => velocity + Vector3.Cross(angularVelocity, worldPoint - worldCenterOfMass);
        public Vector3 GetRelativePointVelocity(Vector3 localPoint) => GetPointVelocity(transform.TransformPoint(localPoint));

        // inertia in world axes: R * diag(I) * R^-1
        Quaternion InertiaFrame => transform.rotation * inertiaTensorRotation;
        internal Vector3 InverseInertia(Vector3 t)
        {
            Quaternion q = InertiaFrame;
            Vector3 l = Quaternion.Inverse(q) * t, I = inertiaTensor;
            return q * new Vector3(I.x > 0 ? l.x / I.x : 0, I.y > 0 ? l.y / I.y : 0, I.z > 0 ? l.z / I.z : 0);
        }
        Vector3 WorldInertia(Vector3 w)
        {
            Quaternion q = InertiaFrame;
            return q * Vector3.Scale(inertiaTensor, Quaternion.Inverse(q) * w);
        }

        internal IEnumerable<Collider> Colliders() =>
            GetComponentsInChildren<Collider>().Where(c => c.enabled && !c.isTrigger && !(c is WheelCollider) && c.attachedRigidbody == this);

        Vector3 AutoCenter()
        {
            var cs = Colliders().ToList();
            if (cs.Count == 0) return Vector3.zero;
            Vector3 sum = Vector3.zero;
            foreach (Collider c in cs) sum += transform.InverseTransformPoint(c.transform.TransformPoint(c.LocalCenter));
            return sum / cs.Count;
        }
        Vector3 AutoInertia()
        {
            Bounds b = new Bounds(Vector3.zero, Vector3.one);
            bool any = false;
            foreach (Collider c in Colliders())
                foreach (Vector3 p in c.LocalHullPoints())
                {
                    Vector3 l = transform.InverseTransformPoint(c.transform.TransformPoint(p));
                    if (!any) { b = new Bounds(l, Vector3.zero); any = true; } else b.Encapsulate(l);
                }
            Vector3 s = b.size;
            s = new Vector3(Math.Max(s.x, 0.1f), Math.Max(s.y, 0.1f), Math.Max(s.z, 0.1f));
            return new Vector3(s.y * s.y + s.z * s.z, s.x * s.x + s.z * s.z, s.x * s.x + s.y * s.y) * (mass / 12f);
        }

        internal void Integrate(float dt)
        {
            if (isKinematic) { force = torque = Vector3.zero; return; }
            Vector3 acc = force / mass + (useGravity ? Physics.gravity : Vector3.zero);
            velocity += acc * dt;
            angularVelocity += InverseInertia(torque) * dt;
            velocity *= Mathf.Clamp01(1f - drag * dt);
            angularVelocity *= Mathf.Clamp01(1f - angularDrag * dt);
            if (angularVelocity.magnitude > maxAngularVelocity) angularVelocity = angularVelocity.normalized * maxAngularVelocity;
            // Only the complete FreezeRotation set stops rotation here, and position flags are
            // never read. Unity freezes each flagged axis on its own, for position and rotation
            // alike.
            if (freezeRotation || (constraints & RigidbodyConstraints.FreezeRotation) == RigidbodyConstraints.FreezeRotation) angularVelocity = Vector3.zero;
            force = torque = Vector3.zero;
        }

        internal void Move(float dt)
        {
            if (isKinematic) return;
            Vector3 com = worldCenterOfMass + velocity * dt;
            Quaternion rot = transform.rotation;
            float w = angularVelocity.magnitude;
            if (w > 1e-9f) rot = Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, angularVelocity / w) * rot;
            transform.rotation = rot;
            transform.position = com - (transform.TransformPoint(centerOfMass) - transform.position);
        }

        internal void ApplyImpulse(Vector3 j, Vector3 point)
        {
            velocity += j / mass;
            angularVelocity += InverseInertia(Vector3.Cross(point - worldCenterOfMass, j));
        }
        internal float Effective(Vector3 r, Vector3 n) => 1f / mass + Vector3.Dot(n, Vector3.Cross(InverseInertia(Vector3.Cross(r, n)), r));
    }

    public class Collider : Component
    {
        public bool enabled = true, isTrigger;
        public PhysicMaterial material, sharedMaterial;
        public float contactOffset = 0.01f;
        internal void FitToMesh()
        {
            Mesh m = GetComponent<MeshFilter>()?.sharedMesh;
            if (m != null && m.vertexCount > 0) FitTo(m.bounds);
        }
        internal virtual void FitTo(Bounds b) { }
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody rb = t.GetComponent<Rigidbody>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }
        public Bounds bounds
        {
            get
            {
                var pts = LocalHullPoints().Select(p => transform.TransformPoint(p)).ToList();
                if (pts.Count == 0) return new Bounds(transform.position, Vector3.zero);
                var b = new Bounds(pts[0], Vector3.zero);
                foreach (Vector3 p in pts) b.Encapsulate(p);
                return b;
            }
        }
        internal virtual Vector3 LocalCenter => Vector3.zero;
        internal virtual IEnumerable<Vector3> LocalHullPoints() { yield return Vector3.zero; }
        // a point of another body inside this static collider: depth and outward normal (world)
        internal virtual bool Penetration(Vector3 p, out float depth, out Vector3 normal) { depth = 0; normal = Vector3.up; return false; }
        internal virtual bool RaycastLocal(Vector3 o, Vector3 d, out float t, out Vector3 n) { t = 0; n = Vector3.up; return false; }
        public Vector3 ClosestPointOnBounds(Vector3 p) { Bounds b = bounds; return Vector3.Min(Vector3.Max(p, b.min), b.max); }
        public bool Raycast(Ray ray, out RaycastHit hit, float maxDistance) => Physics.RaycastCollider(this, ray.origin, ray.direction, maxDistance, out hit);
        /// <summary>
        /// Only dynamic friction is read, with 0.6 when no material is set. Solve combines two
        /// colliders by the smaller value, where Unity follows the materials' frictionCombine
        /// (average by default). Bounciness and Physics.bounceThreshold are never read, so contacts
        /// here never bounce, unlike Unity.
        /// </summary>
        internal float friction => (sharedMaterial ?? material)?.dynamicFriction ?? 0.6f;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center, size = Vector3.one;
        internal override void FitTo(Bounds b) { center = b.center; size = b.size; }
        internal override Vector3 LocalCenter => center;
        internal override IEnumerable<Vector3> LocalHullPoints()
        {
            Vector3 h = size * 0.5f;
            for (int i = 0; i < 8; i++)
                yield return center + new Vector3((i & 1) == 0 ? -h.x : h.x, (i & 2) == 0 ? -h.y : h.y, (i & 4) == 0 ? -h.z : h.z);
        }
        internal override bool Penetration(Vector3 p, out float depth, out Vector3 normal)
        {
            depth = 0; normal = Vector3.up;
            Vector3 s = transform.lossyScale;
            Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.TransformPoint(center));
            Vector3 h = Vector3.Scale(size * 0.5f, new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)));
            if (Math.Abs(l.x) > h.x || Math.Abs(l.y) > h.y || Math.Abs(l.z) > h.z) return false;
            float best = float.MaxValue;
            for (int a = 0; a < 3; a++)
            {
                float d = h[a] - Math.Abs(l[a]);
                if (d < best) { best = d; Vector3 n = Vector3.zero; n[a] = l[a] >= 0 ? 1 : -1; normal = transform.rotation * n; }
            }
            depth = best;
            return true;
        }
        internal override bool RaycastLocal(Vector3 o, Vector3 d, out float t, out Vector3 n)
        {
            t = 0; n = Vector3.up;
            Vector3 h = size * 0.5f, lo = o - center;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity; int axis = 1; float sign = 1;
            for (int a = 0; a < 3; a++)
            {
                if (Math.Abs(d[a]) < 1e-12f) { if (Math.Abs(lo[a]) > h[a]) return false; continue; }
                float t1 = (-h[a] - lo[a]) / d[a], t2 = (h[a] - lo[a]) / d[a];
                float s = -1;
                if (t1 > t2) { float x = t1; t1 = t2; t2 = x; s = 1; }
                if (t1 > tmin) { tmin = t1; axis = a; sign = s; }
                tmax = Math.Min(tmax, t2);
                if (tmin > tmax) return false;
            }
            if (tmax < 0) return false;
            t = Math.Max(tmin, 0);
            n = Vector3.zero; n[axis] = sign;
            return true;
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        internal override void FitTo(Bounds b) { center = b.center; radius = Math.Max(b.extents.x, Math.Max(b.extents.y, b.extents.z)); }
        internal override Vector3 LocalCenter => center;
        internal float WorldRadius { get { Vector3 s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); } }
        internal override IEnumerable<Vector3> LocalHullPoints()
        {
            yield return center + Vector3.up * radius; yield return center - Vector3.up * radius;
            yield return center + Vector3.right * radius; yield return center - Vector3.right * radius;
            yield return center + Vector3.forward * radius; yield return center - Vector3.forward * radius;
        }
        internal override bool Penetration(Vector3 p, out float depth, out Vector3 normal)
        {
            Vector3 d = p - transform.TransformPoint(center);
            float r = WorldRadius;
            depth = r - d.magnitude; normal = d.sqrMagnitude > 1e-12f ? d.normalized : Vector3.up;
            return depth > 0;
        }
        internal override bool RaycastLocal(Vector3 o, Vector3 d, out float t, out Vector3 n)
        {
            t = 0; n = Vector3.up;
            Vector3 oc = o - center;
            float b = Vector3.Dot(oc, d), c = oc.sqrMagnitude - radius * radius, disc = b * b - c * d.sqrMagnitude;
            if (disc < 0) return false;
            float sq = (float)Math.Sqrt(disc);
            t = (-b - sq) / d.sqrMagnitude;
            if (t < 0) t = (-b + sq) / d.sqrMagnitude;
            if (t < 0) return false;
            n = (oc + d * t).normalized;
            return true;
        }
    }

    /// <summary>
    /// This capsule has no Penetration override, so a static capsule never stops a body. Its
    /// raycast tests an enclosing box rather than the rounded shape Unity tests.
    /// </summary>
    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f, height = 2f;
        public int direction = 1;
        internal override Vector3 LocalCenter => center;
        internal override IEnumerable<Vector3> LocalHullPoints()
        {
            Vector3 ax = Vector3.zero; ax[direction] = Math.Max(0, height * 0.5f);
            yield return center + ax; yield return center - ax;
            for (int a = 0; a < 3; a++)
            {
                if (a == direction) continue;
                Vector3 r = Vector3.zero; r[a] = radius;
                yield return center + r; yield return center - r;
            }
        }
        internal override bool RaycastLocal(Vector3 o, Vector3 d, out float t, out Vector3 n)
        {
            var box = new BoxCollider { center = center, size = new Vector3(radius * 2, radius * 2, radius * 2) };
            Vector3 s = box.size; s[direction] = height; box.size = s;
            return box.RaycastLocal(o, d, out t, out n);
        }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;
        public bool convex;
        Mesh Mesh => sharedMesh ?? GetComponent<MeshFilter>()?.sharedMesh;
        internal override Vector3 LocalCenter => Mesh?.bounds.center ?? Vector3.zero;
        internal override IEnumerable<Vector3> LocalHullPoints()
        {
            Mesh m = Mesh;
            if (m == null) yield break;
            Vector3[] v = m.vertices;
            if (v.Length <= 64) { foreach (Vector3 p in v) yield return p; yield break; }
            Bounds b = m.bounds;
            for (int i = 0; i < 8; i++)
                yield return b.center + new Vector3((i & 1) == 0 ? -b.extents.x : b.extents.x, (i & 2) == 0 ? -b.extents.y : b.extents.y, (i & 4) == 0 ? -b.extents.z : b.extents.z);
        }
        // a point below the mesh's surface (within a metre) is inside it
        internal override bool Penetration(Vector3 p, out float depth, out Vector3 normal)
        {
            depth = 0; normal = Vector3.up;
            Vector3 up = transform.up;
            if (!Physics.RaycastCollider(this, p + up * 1f, -up, 1f, out RaycastHit hit)) return false;
            depth = 1f - hit.distance;
            normal = hit.normal;
            return depth > 0;
        }
        internal override bool RaycastLocal(Vector3 o, Vector3 d, out float t, out Vector3 n)
        {
            t = float.MaxValue; n = Vector3.up;
            Mesh m = Mesh;
            if (m == null) return false;
            Vector3[] v = m.vertices; int[] tri = m.triangles;
            bool hitAny = false;
            for (int i = 0; i + 2 < tri.Length; i++, i++, i++)
            {
                Vector3 a = v[tri[i]], b = v[tri[i + 1]], c = v[tri[i + 2]];
                Vector3 e1 = b - a, e2 = c - a, pv = Vector3.Cross(d, e2);
                float det = Vector3.Dot(e1, pv);
                if (Math.Abs(det) < 1e-12f) continue;
                float inv = 1f / det;
                Vector3 tv = o - a;
                float u = Vector3.Dot(tv, pv) * inv;
                if (u < 0 || u > 1) continue;
                Vector3 q = Vector3.Cross(tv, e1);
                float w = Vector3.Dot(d, q) * inv;
                if (w < 0 || u + w > 1) continue;
                float tt = Vector3.Dot(e2, q) * inv;
                if (tt >= 0 && tt < t)
                {
                    t = tt; hitAny = true;
                    n = Vector3.Cross(e1, e2).normalized;
                    if (Vector3.Dot(n, d) > 0) n = -n;
                }
            }
            return hitAny;
        }
    }

    public struct JointSpring { public float spring, damper, targetPosition; }
    public struct JointDrive { public float positionSpring, positionDamper, maximumForce; }
    public struct SoftJointLimit { public float limit, bounciness, contactDistance; }
    public enum ConfigurableJointMotion { Locked, Limited, Free }
    /// <summary>
    /// Joints here only hold settings and Step never reads them, so, unlike Unity, they link no
    /// bodies.
    /// </summary>
    public class Joint : Component
    {
        public Rigidbody connectedBody;
        public Vector3 anchor, axis = Vector3.right, connectedAnchor;
        public bool autoConfigureConnectedAnchor = true, enableCollision;
        public float breakForce = float.PositiveInfinity, breakTorque = float.PositiveInfinity;
    }
    public class ConfigurableJoint : Joint
    {
        public ConfigurableJointMotion xMotion, yMotion, zMotion, angularXMotion, angularYMotion, angularZMotion;
        public JointDrive xDrive, yDrive, zDrive, angularXDrive, angularYZDrive;
        public SoftJointLimit linearLimit;
        public Vector3 targetPosition, targetVelocity, secondaryAxis = Vector3.up;
    }
    public class FixedJoint : Joint { }
    public class HingeJoint : Joint { public JointSpring spring; public bool useSpring; }

    public struct WheelHit { public Vector3 point, normal, forwardDir, sidewaysDir; public float force, forwardSlip, sidewaysSlip; public Collider collider; }
    public struct WheelFrictionCurve { public float extremumSlip, extremumValue, asymptoteSlip, asymptoteValue, stiffness; }
    public class WheelCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f, suspensionDistance = 0.3f, mass = 20f, motorTorque, brakeTorque, steerAngle, wheelDampingRate = 0.25f, forceAppPointDistance;
        public JointSpring suspensionSpring;
        public WheelFrictionCurve forwardFriction, sidewaysFriction;
        /// <summary>
        /// In this stub rpm is fixed at 0, and motor, brake, steer and suspension values move
        /// nothing. In Unity a WheelCollider applies them to its body.
        /// </summary>
        public float rpm => 0f;
        public bool isGrounded => Physics.Raycast(transform.TransformPoint(center), -transform.up, radius + suspensionDistance);
        /// <summary>
        /// Only point, normal and collider are filled here; force and both slips stay zero, while
        /// Unity reports them.
        /// </summary>
        public bool GetGroundHit(out WheelHit hit)
        {
            hit = new WheelHit();
            if (!Physics.Raycast(transform.TransformPoint(center), -transform.up, out RaycastHit r, radius + suspensionDistance)) return false;
            hit.point = r.point; hit.normal = r.normal; hit.collider = r.collider;
            return true;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point, normal, barycentricCoordinate;
        public float distance;
        public Collider collider;
        public Transform transform => collider?.transform;
        public Rigidbody rigidbody => collider?.attachedRigidbody;
        public Vector2 textureCoord;
        public int triangleIndex;
    }

    public struct ContactPoint
    {
        public Vector3 point, normal;
        public Collider thisCollider, otherCollider;
        public float separation;
    }

    public class Collision
    {
        public Vector3 relativeVelocity { get; internal set; }
        public Vector3 impulse { get; internal set; }
        public Collider collider { get; internal set; }
        public Rigidbody rigidbody => collider?.attachedRigidbody;
        public GameObject gameObject => collider?.gameObject;
        public Transform transform => collider?.transform;
        public ContactPoint[] contacts { get; internal set; } = new ContactPoint[0];
        public int contactCount => contacts.Length;
        public ContactPoint GetContact(int i) => contacts[i];
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        public const int DefaultRaycastLayers = ~4;
        public const int AllLayers = -1;
        public const int IgnoreRaycastLayer = 4;
        public static bool queriesHitTriggers = true;
        public static float bounceThreshold = 2f;
        static readonly HashSet<(int, int)> ignored = new HashSet<(int, int)>();
        static Dictionary<(Rigidbody, Collider), Collision> touching = new Dictionary<(Rigidbody, Collider), Collision>();

        internal static void Reset() { gravity = new Vector3(0, -9.81f, 0); ignored.Clear(); touching.Clear(); }
        public static void IgnoreLayerCollision(int a, int b, bool ignore = true)
        {
            if (ignore) { ignored.Add((a, b)); ignored.Add((b, a)); } else { ignored.Remove((a, b)); ignored.Remove((b, a)); }
        }

        static List<Collider> AllColliders() => EngineHost.SceneObjects().Where(g => g.activeInHierarchy)
            .SelectMany(g => g.GetComponents<Collider>()).Where(c => c.enabled).ToList();

        struct Contact { public Collider mine, other; public Vector3 point, normal; public float depth; }

        internal static void Step(float dt)
        {
            var bodies = EngineHost.SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<Rigidbody>()).ToList();
            var colliders = AllColliders();
            // Only static and kinematic colliders are obstacles, so two dynamic bodies pass
            // through each other, and trigger colliders send no OnTrigger messages. Unity handles
            // both cases.
            var statics = colliders.Where(c => !c.isTrigger && !(c is WheelCollider) && (c.attachedRigidbody == null || c.attachedRigidbody.isKinematic)).ToList();
            var now = new Dictionary<(Rigidbody, Collider), Collision>();
            foreach (Rigidbody rb in bodies)
            {
                rb.Integrate(dt);
                if (rb.isKinematic || !rb.detectCollisions) continue;
                var contacts = new List<Contact>();
                foreach (Collider mine in rb.Colliders())
                    foreach (Collider other in statics)
                    {
                        if (other.attachedRigidbody == rb || ignored.Contains((mine.gameObject.layer, other.gameObject.layer))) continue;
                        if (!mine.bounds.Intersects(Grow(other.bounds, 0.05f))) continue;
                        FindContacts(mine, other, contacts);
                    }
                if (contacts.Count == 0) continue;
                Vector3 before = rb.velocity;
                Solve(rb, contacts);
                foreach (var g in contacts.GroupBy(c => c.other))
                {
                    var col = new Collision
                    {
                        collider = g.Key,
                        relativeVelocity = -before,
                        impulse = (rb.velocity - before) * rb.mass,
                        contacts = g.Select(c => new ContactPoint { point = c.point, normal = c.normal, thisCollider = c.mine, otherCollider = c.other, separation = -c.depth }).ToArray()
                    };
                    now[(rb, g.Key)] = col;
                }
            }
            foreach (Rigidbody rb in bodies) rb.Move(dt);
            foreach (var kv in now)
                Send(kv.Key.Item1, kv.Key.Item2, kv.Value, touching.ContainsKey(kv.Key) ? "OnCollisionStay" : "OnCollisionEnter");
            foreach (var kv in touching)
                if (!now.ContainsKey(kv.Key) && kv.Key.Item1) Send(kv.Key.Item1, kv.Key.Item2, kv.Value, "OnCollisionExit");
            touching = now;
        }

        static Bounds Grow(Bounds b, float m) { b.extents += new Vector3(m, m, m); return b; }

        static void Send(Rigidbody rb, Collider other, Collision col, string message)
        {
            foreach (MonoBehaviour mb in rb.GetComponents<MonoBehaviour>())
                if (mb.isActiveAndEnabled) EngineHost.Call(mb, message, col);
            if (!other) return;
            var back = new Collision { collider = col.contacts.Length > 0 ? col.contacts[0].thisCollider : null, relativeVelocity = -col.relativeVelocity, impulse = -col.impulse, contacts = col.contacts };
            foreach (MonoBehaviour mb in other.GetComponents<MonoBehaviour>())
                if (mb.isActiveAndEnabled) EngineHost.Call(mb, message, back);
        }

        static void FindContacts(Collider mine, Collider other, List<Contact> contacts)
        {
            if (mine is SphereCollider sc)
            {
                Vector3 c = sc.transform.TransformPoint(sc.center);
                float r = sc.WorldRadius, depth;
                Vector3 n;
                if (other is BoxCollider box)
                {
                    Vector3 closest = ClosestOnBox(box, c), d = c - closest;
                    float dist = d.magnitude;
                    if (dist > 1e-6f)
                    {
                        if (dist < r) contacts.Add(new Contact { mine = mine, other = other, point = closest, normal = d / dist, depth = r - dist });
                    }
                    else if (box.Penetration(c, out depth, out n))
                        contacts.Add(new Contact { mine = mine, other = other, point = c - n * r, normal = n, depth = depth + r });
                    return;
                }
                Vector3 probe = c - Vector3.up * r;
                if (other.Penetration(probe, out depth, out n))
                    contacts.Add(new Contact { mine = mine, other = other, point = probe, normal = n, depth = depth });
                return;
            }
            foreach (Vector3 lp in mine.LocalHullPoints())
            {
                Vector3 p = mine.transform.TransformPoint(lp);
                if (other.Penetration(p, out float depth, out Vector3 n))
                    contacts.Add(new Contact { mine = mine, other = other, point = p, normal = n, depth = depth });
            }
        }

        static Vector3 ClosestOnBox(BoxCollider b, Vector3 p)
        {
            Vector3 l = b.transform.InverseTransformPoint(p) - b.center, h = b.size * 0.5f;
            l = new Vector3(Mathf.Clamp(l.x, -h.x, h.x), Mathf.Clamp(l.y, -h.y, h.y), Mathf.Clamp(l.z, -h.z, h.z));
            return b.transform.TransformPoint(l + b.center);
        }

        static void Solve(Rigidbody rb, List<Contact> contacts)
        {
            var accumulated = new float[contacts.Count];
            for (int it = 0; it < 8; it++)
                for (int i = 0; i < contacts.Count; i++)
                {
                    Contact c = contacts[i];
                    Vector3 com = rb.worldCenterOfMass, r = c.point - com;
                    Vector3 v = rb.GetPointVelocity(c.point);
                    float vn = Vector3.Dot(v, c.normal);
                    float jn = -vn / rb.Effective(r, c.normal);
                    float old = accumulated[i];
                    accumulated[i] = Math.Max(0, old + jn);
                    jn = accumulated[i] - old;
                    rb.ApplyImpulse(c.normal * jn, c.point);
                    v = rb.GetPointVelocity(c.point);
                    Vector3 vt = v - c.normal * Vector3.Dot(v, c.normal);
                    float vtm = vt.magnitude;
                    if (vtm < 1e-6f) continue;
                    Vector3 t = vt / vtm;
                    float jt = Math.Min(vtm / rb.Effective(r, t), Math.Min(c.mine.friction, c.other.friction) * accumulated[i]);
                    rb.ApplyImpulse(-t * jt, c.point);
                }
            // push the body out of the deepest contact
            Contact deep = contacts.OrderByDescending(c => c.depth).First();
            if (deep.depth > 0.005f) rb.transform.position += deep.normal * (deep.depth - 0.005f) * 0.8f;
        }

        // ---- queries ----
        internal static bool RaycastCollider(Collider c, Vector3 origin, Vector3 dir, float maxDistance, out RaycastHit hit)
        {
            hit = new RaycastHit();
            dir = dir.normalized;
            Vector3 lo = c.transform.InverseTransformPoint(origin);
            Vector3 ld = c.transform.InverseTransformDirection(dir);
            Vector3 s = c.transform.lossyScale;
            ld = new Vector3(s.x != 0 ? ld.x / s.x : ld.x, s.y != 0 ? ld.y / s.y : ld.y, s.z != 0 ? ld.z / s.z : ld.z);
            if (!c.RaycastLocal(lo, ld, out float t, out Vector3 ln)) return false;
            Vector3 p = c.transform.TransformPoint(lo + ld * t);
            float dist = Vector3.Dot(p - origin, dir);
            if (dist < 0 || dist > maxDistance) return false;
            hit.point = p; hit.distance = dist; hit.collider = c;
            hit.normal = c.transform.TransformDirection(new Vector3(s.x != 0 ? ln.x / s.x : ln.x, s.y != 0 ? ln.y / s.y : ln.y, s.z != 0 ? ln.z / s.z : ln.z)).normalized;
            return true;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction) => Raycast(origin, direction, out _, float.PositiveInfinity, DefaultRaycastLayers);
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance) => Raycast(origin, direction, out _, maxDistance, DefaultRaycastLayers);
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask) => Raycast(origin, direction, out _, maxDistance, layerMask);
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit) => Raycast(origin, direction, out hit, float.PositiveInfinity, DefaultRaycastLayers);
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance) => Raycast(origin, direction, out hit, maxDistance, DefaultRaycastLayers);
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask) => Raycast(origin, direction, out hit, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal);
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask, QueryTriggerInteraction q)
        {
            RaycastHit[] all = RaycastAll(origin, direction, maxDistance, layerMask, q);
            hit = all.Length > 0 ? all[0] : new RaycastHit();
            return all.Length > 0;
        }
        public static bool Raycast(Ray ray, out RaycastHit hit) => Raycast(ray.origin, ray.direction, out hit);
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance) => Raycast(ray.origin, ray.direction, out hit, maxDistance);
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask) => Raycast(ray.origin, ray.direction, out hit, maxDistance, layerMask);
        /// <summary>
        /// This stub sorts hits by distance, but Unity makes no promise about the order of
        /// RaycastAll results.
        /// </summary>
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
        {
            bool triggers = q == QueryTriggerInteraction.Collide || (q == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);
            var hits = new List<RaycastHit>();
            foreach (Collider c in AllColliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0 || c is WheelCollider || (c.isTrigger && !triggers)) continue;
                if (RaycastCollider(c, origin, direction, maxDistance, out RaycastHit h)) hits.Add(h);
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) => RaycastAll(ray.origin, ray.direction, maxDistance, layerMask);
        public static bool Linecast(Vector3 a, Vector3 b) => Raycast(a, b - a, (b - a).magnitude);
        public static bool Linecast(Vector3 a, Vector3 b, out RaycastHit hit) => Raycast(a, b - a, out hit, (b - a).magnitude);
        public static Collider[] OverlapSphere(Vector3 p, float r) => OverlapSphere(p, r, AllLayers);
        /// <summary>
        /// The test uses each collider's world axis-aligned bounds, not its shape, so this can
        /// return colliders that Unity's OverlapSphere would not.
        /// </summary>
        public static Collider[] OverlapSphere(Vector3 p, float r, int layerMask) =>
            AllColliders().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0 && (c.ClosestPointOnBounds(p) - p).magnitude <= r).ToArray();
    }
}
