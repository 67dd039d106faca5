// Stand-in for Unity: navigation without a navmesh. A NavMeshAgent walks in a straight line to its destination at
// its speed each frame (before Update), stopping within stoppingDistance, turning to face its way when
// updateRotation is set; no obstacles or areas are ever met. Off-mesh links: the next link (nextOffMeshLinkData,
// and steeringTarget its near end) is the nearest enabled, activated OffMeshLink whose start (or end, when
// biDirectional) lies ahead within the agent's radius of its straight way and whose other end is nearer the
// destination (while on a link, that link). With autoTraverseOffMeshLink false the agent stops at that near end,
// isOnOffMeshLink with currentOffMeshLinkData, until CompleteOffMeshLink puts it at the far end (or a new path,
// ResetPath or Warp drops the link); then it walks on. With autoTraverseOffMeshLink true it keeps walking
// straight, crossing nothing. NavMesh.SamplePosition returns the point itself.
using System;

namespace UnityEngine.AI
{
    public partial struct NavMeshHit
    {
        public Vector3 position { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public int mask { get; set; }
        public bool hit { get; set; }
    }

    public static partial class NavMesh
    {
        public const int AllAreas = -1;

        /// <summary>Every point is on the (stand-in) navmesh: the hit is the point itself.</summary>
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit { position = sourcePosition, normal = Vector3.up, distance = 0f, mask = 1, hit = true };
            return true;
        }
    }

    public partial class OffMeshLink : Behaviour
    {
        public Transform startTransform { get; set; }
        public Transform endTransform { get; set; }
        public bool activated { get; set; } = true;
        public bool biDirectional { get; set; } = true;
        public int area { get; set; }
    }

    public partial struct OffMeshLinkData
    {
        internal OffMeshLink m_Link;
        internal Vector3 m_Start, m_End;
        internal bool m_Valid, m_Activated;

        public OffMeshLink offMeshLink => m_Link;
        public Vector3 startPos => m_Start;
        public bool valid => m_Valid;
        public bool activated => m_Activated;
    }

    public partial class NavMeshAgent : Behaviour
    {
        private static bool _hooked;
        private readonly bool _isHooked = Hook();

        private static bool Hook()
        {
            if (_hooked) return true;
            _hooked = true;
            EngineHost.BeforeUpdate += StepAll;
            return true;
        }

        private Vector3 _destination;
        private bool _hasPath;
        private OffMeshLinkData _link;

        public float speed { get; set; } = 3.5f;
        public float acceleration { get; set; } = 8f;
        public float stoppingDistance { get; set; }
        public bool autoTraverseOffMeshLink { get; set; } = true;
        public bool updatePosition { get; set; } = true;
        public bool updateRotation { get; set; } = true;
        public bool isStopped { get; set; }
        public Vector3 velocity { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int areaMask { get; set; } = NavMesh.AllAreas;

        public bool isOnOffMeshLink => _link.m_Link != null;
        public OffMeshLinkData currentOffMeshLinkData => _link;
        public OffMeshLinkData nextOffMeshLinkData => NextLink();

        public Vector3 destination
        {
            get => _hasPath ? _destination : transform.position;
            set => SetDestination(value);
        }

        public bool SetDestination(Vector3 target)
        {
            _destination = target;
            _hasPath = true;
            _link = default(OffMeshLinkData);
            return true;
        }

        public Vector3 steeringTarget { get { var l = NextLink(); return l.m_Link != null ? l.m_Start : _hasPath ? _destination : transform.position; } }

        public void Stop() { isStopped = true; velocity = Vector3.zero; }
        public void Resume() { isStopped = false; }
        public void ResetPath() { _hasPath = false; velocity = Vector3.zero; _link = default(OffMeshLinkData); }
        public void CompleteOffMeshLink() { if (_link.m_Link != null) transform.position = _link.m_End; _link = default(OffMeshLinkData); }

        public bool Warp(Vector3 newPosition)
        {
            transform.position = newPosition;
            ResetPath();
            return true;
        }

        public void Move(Vector3 offset) { transform.position += offset; }

        // The first link on the straight way ahead (see the file's comment), oriented from its near end to its far end.
        private OffMeshLinkData NextLink()
        {
            var next = default(OffMeshLinkData);
            if (!_hasPath || isOnOffMeshLink) return _link;
            Vector3 pos = transform.position, way = _destination - pos;
            float len = way.magnitude, best = float.MaxValue;
            if (len <= 1e-4f) return next;
            foreach (var l in Object.FindObjectsOfType<OffMeshLink>())
            {
                if (!l.isActiveAndEnabled || !l.activated || l.startTransform == null || l.endTransform == null) continue;
                for (int i = 0; i < (l.biDirectional ? 2 : 1); i++)
                {
                    Vector3 near = (i == 0 ? l.startTransform : l.endTransform).position, far = (i == 0 ? l.endTransform : l.startTransform).position;
                    float t = Vector3.Dot(near - pos, way) / len;
                    if (t < 0f || t > len || t >= best || (pos + way * (t / len) - near).magnitude > Math.Max(radius, 1e-4f)
                        || Vector3.Distance(far, _destination) >= Vector3.Distance(near, _destination)) continue;
                    best = t;
                    next = new OffMeshLinkData { m_Link = l, m_Start = near, m_End = far, m_Valid = true, m_Activated = true };
                }
            }
            return next;
        }

        private static void StepAll()
        {
            float dt = Time.deltaTime;
            foreach (var a in Object.FindObjectsOfType<NavMeshAgent>())
            {
                if (a == null || !a.isActiveAndEnabled) continue;
                try { a.Step(dt); } catch (Exception e) { Debug.LogException(e); }
            }
        }

        private void Step(float dt)
        {
            if (!_hasPath || isStopped || isOnOffMeshLink || dt <= 0f) { if (!_hasPath || isStopped || isOnOffMeshLink) velocity = Vector3.zero; return; }
            Vector3 pos = transform.position;
            OffMeshLinkData link = autoTraverseOffMeshLink ? default(OffMeshLinkData) : NextLink();
            Vector3 to = (link.m_Link != null ? link.m_Start : _destination) - pos;
            float dist = to.magnitude;
            if (dist <= Math.Max(link.m_Link != null ? 0f : stoppingDistance, 1e-4f))
            {
                velocity = Vector3.zero;
                if (link.m_Link != null) _link = link;
                else if (dist <= 1e-4f) _hasPath = false;
                return;
            }
            float step = Math.Min(speed * dt, dist);
            Vector3 dir = to / dist;
            velocity = dir * (step / dt);
            if (updatePosition) transform.position = pos + dir * step;
            if (updateRotation)
            {
                var flat = new Vector3(dir.x, 0f, dir.z);
                if (flat.sqrMagnitude > 1e-8f) transform.rotation = Quaternion.LookRotation(flat);
            }
        }
    }
}
