// Stand-in for Unity: Physics.Raycast/RaycastAll test rays for real against the Box, Sphere and Mesh colliders of
// active objects (enabled colliders only), with distance, layer mask and QueryTriggerInteraction. Trigger messages
// (OnTriggerEnter/Stay/Exit) are sent once per FixedUpdate step from world-bounds overlap of pairs where one
// collider is a trigger (no Rigidbody needed); a pair that ends because a collider was disabled, deactivated or
// destroyed sends no exit, as in Unity. No simulation or collision response exists.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial struct RaycastHit
    {
        internal Collider m_Collider;

        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public int triangleIndex { get; internal set; }
        public Vector3 barycentricCoordinate { get; set; }
        public Collider collider => m_Collider;
        /// <summary>
        /// Gives the collider's own Transform even when an attached Rigidbody is higher in the
        /// hierarchy, whereas Unity returns the Rigidbody's Transform in that case.
        /// </summary>
        public Transform transform => m_Collider != null ? m_Collider.transform : null;

        /// <summary>Texture coordinate (uv) at the hit of a MeshCollider whose mesh has uvs, else zero.</summary>
        public Vector2 textureCoord
        {
            get
            {
                var mc = m_Collider as MeshCollider;
                if (mc == null || mc.sharedMesh == null || triangleIndex < 0) return Vector2.zero;
                Vector2[] uv = mc.sharedMesh.uv;
                int[] t = mc.sharedMesh.TrianglesInternal();
                int i = triangleIndex * 3;
                if (uv.Length == 0 || i + 2 >= t.Length) return Vector2.zero;
                Vector3 b = barycentricCoordinate;
                return uv[t[i]] * b.x + uv[t[i + 1]] * b.y + uv[t[i + 2]] * b.z;
            }
        }
    }

    public static partial class Physics
    {
        public const int IgnoreRaycastLayer = 4;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

        public static bool queriesHitTriggers { get; set; } = true;
        public static bool queriesHitBackfaces { get; set; }
        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        private static readonly Dictionary<(Collider, Collider), bool> _triggerPairs = new Dictionary<(Collider, Collider), bool>();
        private static bool _hooked;

        static Physics() { Hook(); }

        /// <summary>Subscribes the trigger step and the reset once (also called when a collider wakes up).</summary>
        internal static bool Hook()
        {
            if (_hooked) return true;
            _hooked = true;
            EngineHost.AfterFixedUpdate += TriggerStep;
            EngineHost.ResetHooks += () =>
            {
                _triggerPairs.Clear();
                queriesHitTriggers = true;
                queriesHitBackfaces = false;
                gravity = new Vector3(0f, -9.81f, 0f);
            };
            return true;
        }

        private static List<Collider> LiveColliders()
        {
            var list = new List<Collider>();
            foreach (var c in Object.FindObjectsOfType<Collider>())
                if (c.IsLive) list.Add(c);
            return list;
        }

        private static bool Accept(Collider c, int layerMask, QueryTriggerInteraction q)
        {
            if ((layerMask & (1 << c.gameObject.layer)) == 0) return false;
            if (c.isTrigger)
            {
                if (q == QueryTriggerInteraction.Ignore) return false;
                if (q == QueryTriggerInteraction.UseGlobal && !queriesHitTriggers) return false;
            }
            return true;
        }

        private static List<RaycastHit> CastAll(Ray ray, float maxDistance, int layerMask, QueryTriggerInteraction q)
        {
            var hits = new List<RaycastHit>();
            Vector3 dir = ray.direction;
            if (dir.sqrMagnitude < 1e-20f) return hits;
            var r = new Ray(ray.origin, dir.normalized);
            foreach (var c in LiveColliders())
            {
                if (!Accept(c, layerMask, q)) continue;
                if (c.RaycastInternal(r, maxDistance, out RaycastHit h)) hits.Add(h);
            }
            // Hits are sorted nearest first, so RaycastAll here returns them in order of distance,
            // whereas Unity makes no promise about the order of RaycastAll results.
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits;
        }

        // ---- Raycast ----

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            var hits = CastAll(ray, maxDistance, layerMask, queryTriggerInteraction);
            hitInfo = hits.Count > 0 ? hits[0] : default(RaycastHit);
            return hits.Count > 0;
        }

        public static bool Raycast(Ray ray, float maxDistance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Raycast(ray, out RaycastHit _, maxDistance, layerMask, queryTriggerInteraction);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask, queryTriggerInteraction);

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Raycast(new Ray(origin, direction), out RaycastHit _, maxDistance, layerMask, queryTriggerInteraction);

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => CastAll(ray, maxDistance, layerMask, queryTriggerInteraction).ToArray();

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => RaycastAll(new Ray(origin, direction), maxDistance, layerMask, queryTriggerInteraction);

        // ---- triggers ----

        private static void TriggerStep()
        {
            var live = LiveColliders();
            var bounds = new Bounds[live.Count];
            for (int i = 0; i < live.Count; i++) bounds[i] = live[i].WorldBounds();

            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < live.Count; i++)
                for (int j = i + 1; j < live.Count; j++)
                {
                    Collider a = live[i], b = live[j];
                    if (!a.isTrigger && !b.isTrigger) continue;
                    if (a.gameObject == b.gameObject) continue;
                    if (!bounds[i].Intersects(bounds[j])) continue;
                    var key = a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a);
                    now.Add(key);
                }

            var messages = new List<(string, Collider, Collider)>();
            foreach (var key in now)
                messages.Add((_triggerPairs.ContainsKey(key) ? "OnTriggerStay" : "OnTriggerEnter", key.Item1, key.Item2));
            foreach (var key in new List<(Collider, Collider)>(_triggerPairs.Keys))
            {
                if (now.Contains(key)) continue;
                _triggerPairs.Remove(key);
                if (key.Item1.IsLive && key.Item2.IsLive) messages.Add(("OnTriggerExit", key.Item1, key.Item2));
            }
            foreach (var key in now) _triggerPairs[key] = true;

            foreach (var (msg, a, b) in messages)
            {
                if (a != null) Send(a.gameObject, msg, b);
                if (b != null) Send(b.gameObject, msg, a);
            }
        }

        private static void Send(GameObject go, string message, Collider other)
        {
            try { go.SendMessageInternal(message, other); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }

    internal static class PhysicsMath
    {
        public static Bounds TransformBounds(Bounds local, Transform t)
        {
            Vector3 c = local.center, e = local.extents;
            Vector3 min = new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);
            Vector3 max = -min;
            for (int i = 0; i < 8; i++)
            {
                var corner = new Vector3(c.x + ((i & 1) != 0 ? e.x : -e.x), c.y + ((i & 2) != 0 ? e.y : -e.y), c.z + ((i & 4) != 0 ? e.z : -e.z));
                Vector3 w = t.TransformPoint(corner);
                min = Vector3.Min(min, w);
                max = Vector3.Max(max, w);
            }
            return new Bounds((min + max) * 0.5f, max - min);
        }

        public static Bounds TransformBounds(Bounds local, Matrix4x4 m)
        {
            Vector3 c = local.center, e = local.extents;
            Vector3 min = new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);
            Vector3 max = -min;
            for (int i = 0; i < 8; i++)
            {
                var corner = new Vector3(c.x + ((i & 1) != 0 ? e.x : -e.x), c.y + ((i & 2) != 0 ? e.y : -e.y), c.z + ((i & 4) != 0 ? e.z : -e.z));
                Vector3 w = m.MultiplyPoint(corner);
                min = Vector3.Min(min, w);
                max = Vector3.Max(max, w);
            }
            return new Bounds((min + max) * 0.5f, max - min);
        }

        /// <summary>Bounds of the mesh's vertices (whether or not the mesh's own bounds were recalculated).</summary>
        public static Bounds MeshLocalBounds(Mesh mesh)
        {
            Vector3[] v = mesh.VerticesInternal;
            if (v.Length == 0) return new Bounds(Vector3.zero, Vector3.zero);
            Vector3 min = v[0], max = v[0];
            foreach (var p in v) { min = Vector3.Min(min, p); max = Vector3.Max(max, p); }
            return new Bounds((min + max) * 0.5f, max - min);
        }

        /// <summary>Möller–Trumbore; front faces are those whose Cross(b-a, c-a) faces the ray origin.</summary>
        public static bool RayTriangle(Ray ray, Vector3 a, Vector3 b, Vector3 c, bool backfaces, out float t, out float u, out float v)
        {
            t = u = v = 0f;
            Vector3 e1 = b - a, e2 = c - a;
            Vector3 n = Vector3.Cross(e1, e2);
            float facing = Vector3.Dot(n, ray.direction);
            if (!backfaces && facing >= 0f) return false;
            Vector3 p = Vector3.Cross(ray.direction, e2);
            float det = Vector3.Dot(e1, p);
            if (Math.Abs(det) < 1e-12f) return false;
            float inv = 1f / det;
            Vector3 s = ray.origin - a;
            u = Vector3.Dot(s, p) * inv;
            if (u < 0f || u > 1f) return false;
            Vector3 q = Vector3.Cross(s, e1);
            v = Vector3.Dot(ray.direction, q) * inv;
            if (v < 0f || u + v > 1f) return false;
            t = Vector3.Dot(e2, q) * inv;
            return t >= 0f;
        }
    }
}
