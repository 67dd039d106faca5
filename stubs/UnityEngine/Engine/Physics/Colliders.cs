// Stand-in for Unity: colliders are shapes in world space through their Transform (scale included) that the
// stand-in's ray casts and trigger checks use: BoxCollider, SphereCollider and MeshCollider (triangles of sharedMesh)
// for real. TerrainCollider has no terrain data and is never hit. No collision response exists.
using System;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal = 0, Ignore = 1, Collide = 2 }

    public partial class Collider : Component
    {
        private bool _enabled = true;
        private readonly bool _physicsHooked = Physics.Hook(); // trigger step runs once a collider exists

        public bool enabled { get => _enabled; set => _enabled = value; }
        public bool isTrigger { get; set; }

        /// <summary>World-space axis-aligned bounds (empty at the position for a disabled or inactive collider).</summary>
        public Bounds bounds => IsLive ? WorldBounds() : new Bounds(transform.position, Vector3.zero);

        internal bool IsLive => this != null && _enabled && gameObject.activeInHierarchy;

        internal virtual Bounds WorldBounds() => new Bounds(transform.position, Vector3.zero);

        /// <summary>Ray test against this collider alone; the ray direction is normalised.</summary>
        internal virtual bool RaycastInternal(Ray ray, float maxDistance, out RaycastHit hit)
        {
            hit = default(RaycastHit);
            return false;
        }

        /// <summary>Casts a ray against this collider only (ignores layers and other colliders).</summary>
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default(RaycastHit);
            if (!IsLive) return false;
            if (ray.direction.sqrMagnitude < 1e-20f) return false;
            return RaycastInternal(new Ray(ray.origin, ray.direction.normalized), maxDistance, out hitInfo);
        }

        internal RaycastHit MakeHit(Ray ray, float t, Vector3 normal)
        {
            return new RaycastHit
            {
                point = ray.origin + ray.direction * t,
                normal = normal,
                distance = t,
                m_Collider = this,
                triangleIndex = -1,
            };
        }

        /// <summary>Normal of a local-space face direction in world space (through rotation and inverse scale).</summary>
        internal Vector3 WorldNormal(Vector3 local)
        {
            Vector3 s = transform.lossyScale;
            var n = new Vector3(local.x / NonZero(s.x), local.y / NonZero(s.y), local.z / NonZero(s.z));
            return (transform.rotation * n).normalized;
        }

        private static float NonZero(float v) => Math.Abs(v) < 1e-12f ? 1e-12f : v;
    }

    public partial class BoxCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public Vector3 size { get; set; } = Vector3.one;

        internal override Bounds WorldBounds()
        {
            var local = new Bounds(center, size);
            return PhysicsMath.TransformBounds(local, transform);
        }

        internal override bool RaycastInternal(Ray ray, float maxDistance, out RaycastHit hit)
        {
            hit = default(RaycastHit);
            Vector3 o = transform.InverseTransformPoint(ray.origin);
            Vector3 d = transform.InverseTransformVector(ray.direction);
            Vector3 min = center - size * 0.5f, max = center + size * 0.5f;
            float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
            int axisIn = -1; float signIn = 0f;
            for (int a = 0; a < 3; a++)
            {
                float oa = o[a], da = d[a], lo = min[a], hi = max[a];
                if (Math.Abs(da) < 1e-12f)
                {
                    if (oa < lo || oa > hi) return false;
                    continue;
                }
                float t1 = (lo - oa) / da, t2 = (hi - oa) / da;
                float sign = -1f;
                if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; sign = 1f; }
                if (t1 > tMin) { tMin = t1; axisIn = a; signIn = sign; }
                if (t2 < tMax) tMax = t2;
                if (tMin > tMax) return false;
            }
            // A ray starting inside the box does not hit it (as in Unity).
            if (axisIn < 0 || tMin < 0f || tMin > maxDistance) return false;
            Vector3 n = Vector3.zero;
            n[axisIn] = signIn;
            hit = MakeHit(ray, tMin, WorldNormal(n));
            return true;
        }
    }

    public partial class SphereCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public float radius { get; set; } = 0.5f;

        private float WorldRadius
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            }
        }

        internal override Bounds WorldBounds()
        {
            float r = WorldRadius;
            return new Bounds(transform.TransformPoint(center), new Vector3(2 * r, 2 * r, 2 * r));
        }

        internal override bool RaycastInternal(Ray ray, float maxDistance, out RaycastHit hit)
        {
            hit = default(RaycastHit);
            Vector3 c = transform.TransformPoint(center);
            float r = WorldRadius;
            Vector3 oc = ray.origin - c;
            float b = Vector3.Dot(oc, ray.direction);
            float cc = Vector3.Dot(oc, oc) - r * r;
            if (cc <= 0f) return false; // origin inside
            float disc = b * b - cc;
            if (disc < 0f) return false;
            float t = -b - (float)Math.Sqrt(disc);
            if (t < 0f || t > maxDistance) return false;
            Vector3 p = ray.origin + ray.direction * t;
            hit = MakeHit(ray, t, (p - c).normalized);
            return true;
        }
    }

    public partial class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
        /// <summary>
        /// The convex flag is only stored: ray casts here still test the triangles of sharedMesh,
        /// whereas Unity uses the mesh's convex hull as the collider shape when convex is set.
        /// </summary>
        public bool convex { get; set; }

        internal override Bounds WorldBounds()
        {
            if (sharedMesh == null) return new Bounds(transform.position, Vector3.zero);
            return PhysicsMath.TransformBounds(PhysicsMath.MeshLocalBounds(sharedMesh), transform);
        }

        /// <summary>Closest front-facing triangle of sharedMesh (back faces are not hit, as in Unity).</summary>
        internal override bool RaycastInternal(Ray ray, float maxDistance, out RaycastHit hit)
        {
            hit = default(RaycastHit);
            Mesh mesh = sharedMesh;
            if (mesh == null) return false;
            Vector3[] v = mesh.VerticesInternal;
            int[] tris = mesh.TrianglesInternal();
            var world = new Vector3[v.Length];
            for (int i = 0; i < v.Length; i++) world[i] = transform.TransformPoint(v[i]);

            float best = maxDistance;
            int bestTri = -1;
            float bu = 0f, bv = 0f;
            for (int i = 0; i + 2 < tris.Length; i += 3)
            {
                int ia = tris[i], ib = tris[i + 1], ic = tris[i + 2];
                if (ia >= world.Length || ib >= world.Length || ic >= world.Length) continue;
                if (PhysicsMath.RayTriangle(ray, world[ia], world[ib], world[ic], Physics.queriesHitBackfaces, out float t, out float u, out float w)
                    && t <= best)
                {
                    best = t; bestTri = i / 3; bu = u; bv = w;
                }
            }
            if (bestTri < 0) return false;
            int a = tris[bestTri * 3], b = tris[bestTri * 3 + 1], c = tris[bestTri * 3 + 2];
            Vector3 n = Vector3.Cross(world[b] - world[a], world[c] - world[a]).normalized;
            hit = MakeHit(ray, best, n);
            hit.triangleIndex = bestTri;
            hit.barycentricCoordinate = new Vector3(1f - bu - bv, bu, bv);
            return true;
        }
    }

    /// <summary>No terrain data exists in the stand-in: the terrain collider is never hit.</summary>
    public partial class TerrainCollider : Collider
    {
        internal override bool RaycastInternal(Ray ray, float maxDistance, out RaycastHit hit)
        {
            hit = default(RaycastHit);
            return false;
        }
    }

    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    /// <summary>
    /// Plain stand-in: no simulation runs (no gravity, velocities don't move the body). MovePosition/MoveRotation place
    /// the transform at once; AddForce only changes the stored velocity.
    /// </summary>
    public partial class Rigidbody : Component
    {
        public bool isKinematic { get; set; }
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public Vector3 velocity { get; set; }

        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }

        public void MovePosition(Vector3 position) => transform.position = position;
        public void MoveRotation(Quaternion rot) => transform.rotation = rot;

        public void AddForce(Vector3 force) => AddForce(force, ForceMode.Force);

        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (isKinematic) return;
            float m = mass > 0f ? mass : 1f;
            switch (mode)
            {
                case ForceMode.Force: velocity += force * (Time.fixedDeltaTime / m); break;
                case ForceMode.Acceleration: velocity += force * Time.fixedDeltaTime; break;
                case ForceMode.Impulse: velocity += force / m; break;
                case ForceMode.VelocityChange: velocity += force; break;
            }
        }

        public void AddForce(float x, float y, float z) => AddForce(new Vector3(x, y, z));

        /// <summary>
        /// Sleep does nothing here, whereas Unity puts the body to sleep so that the simulation
        /// skips it until it is woken.
        /// </summary>
        public void Sleep() { }
    }
}
