// Stand-in for Unity: Camera computes its projection for real (perspective or orthographic, from fieldOfView,
// aspect, rect, near/far planes and the target texture or Screen size): ScreenPointToRay, ViewportPointToRay,
// World/Screen/Viewport conversions and the projection matrix. Nothing is drawn: each frame (before Update) the stand-in
// "renders" the enabled cameras by depth, which only raises onPreCull/onPreRender/onPostRender and the
// OnPreCull/OnPreRender/OnPostRender messages; Render() does the same for one camera and leaves its target as is.
// A projectionMatrix that is set is returned as set but the conversions keep using the camera's fields.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Flags]
    public enum DepthTextureMode { None = 0, Depth = 1, DepthNormals = 2, MotionVectors = 4 }

    public partial class Camera : Behaviour
    {
        public delegate void CameraCallback(Camera cam);

        public static CameraCallback onPreCull;
        public static CameraCallback onPreRender;
        public static CameraCallback onPostRender;

        private static Camera _current;

        static Camera()
        {
            EngineHost.ResetHooks += () => { onPreCull = null; onPreRender = null; onPostRender = null; _current = null; };
            EngineHost.BeforeUpdate += RenderAllCameras;
        }

        private float _aspect = -1f;
        private Matrix4x4? _customProjection;

        public float fieldOfView { get; set; } = 60f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        public RenderTexture targetTexture { get; set; }
        public int cullingMask { get; set; } = -1;
        public int eventMask { get; set; } = -1;
        public Color backgroundColor { get; set; } = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);
        public float depth { get; set; }
        public DepthTextureMode depthTextureMode { get; set; }

        /// <summary>The first enabled camera tagged "MainCamera" (null when none).</summary>
        public static Camera main
        {
            get
            {
                foreach (var c in Object.FindObjectsOfType<Camera>())
                    if (c.isActiveAndEnabled && c.gameObject.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        /// <summary>The camera being rendered (only set during a render callback), else null.</summary>
        public static Camera current => _current != null ? _current : null;

        public static Camera[] allCameras
        {
            get
            {
                var list = new List<Camera>();
                foreach (var c in Object.FindObjectsOfType<Camera>()) if (c.isActiveAndEnabled) list.Add(c);
                list.Sort((a, b) => a.depth.CompareTo(b.depth));
                return list.ToArray();
            }
        }

        private Vector2 TargetSize => targetTexture != null
            ? new Vector2(targetTexture.width, targetTexture.height)
            : new Vector2(Screen.width, Screen.height);

        public Rect pixelRect
        {
            get
            {
                Vector2 size = TargetSize;
                Rect r = rect;
                float x0 = Mathf.Clamp01(r.xMin), y0 = Mathf.Clamp01(r.yMin), x1 = Mathf.Clamp01(r.xMax), y1 = Mathf.Clamp01(r.yMax);
                return new Rect(x0 * size.x, y0 * size.y, Math.Max(0f, x1 - x0) * size.x, Math.Max(0f, y1 - y0) * size.y);
            }
            set
            {
                Vector2 size = TargetSize;
                rect = new Rect(value.x / size.x, value.y / size.y, value.width / size.x, value.height / size.y);
            }
        }

        public int pixelWidth => Mathf.RoundToInt(pixelRect.width);
        public int pixelHeight => Mathf.RoundToInt(pixelRect.height);

        public float aspect
        {
            get
            {
                if (_aspect > 0f) return _aspect;
                Rect p = pixelRect;
                return p.height > 0f ? p.width / p.height : 1f;
            }
            set => _aspect = value;
        }

        // ---- camera local space: x right, y up, z forward (the transform's axes, without scale) ----

        private Vector3 LocalToWorldPoint(Vector3 local) => transform.position + transform.rotation * local;
        private Vector3 WorldToLocalPoint(Vector3 world) => Quaternion.Inverse(transform.rotation) * (world - transform.position);
        private float TanHalfFov => Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);

        /// <summary>Point at distance z in front of the camera seen at viewport position (vx, vy).</summary>
        private Vector3 ViewportToLocal(float vx, float vy, float z)
        {
            float nx = vx * 2f - 1f, ny = vy * 2f - 1f;
            if (orthographic)
                return new Vector3(nx * orthographicSize * aspect, ny * orthographicSize, z);
            float t = TanHalfFov;
            return new Vector3(nx * t * aspect * z, ny * t * z, z);
        }

        private Vector3 LocalToViewport(Vector3 local)
        {
            float z = local.z;
            if (orthographic)
                return new Vector3((local.x / (orthographicSize * aspect) + 1f) * 0.5f, (local.y / orthographicSize + 1f) * 0.5f, z);
            float t = TanHalfFov;
            float d = Math.Abs(z) < 1e-20f ? 1e-20f : z;
            return new Vector3((local.x / (d * t * aspect) + 1f) * 0.5f, (local.y / (d * t) + 1f) * 0.5f, z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Rect p = pixelRect;
            return new Vector3(p.width != 0f ? (position.x - p.x) / p.width : 0f, p.height != 0f ? (position.y - p.y) / p.height : 0f, position.z);
        }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            Rect p = pixelRect;
            return new Vector3(p.x + position.x * p.width, p.y + position.y * p.height, position.z);
        }

        /// <summary>z of the result is the distance in world units in front of the camera.</summary>
        public Vector3 WorldToViewportPoint(Vector3 position) => LocalToViewport(WorldToLocalPoint(position));
        public Vector3 WorldToScreenPoint(Vector3 position) => ViewportToScreenPoint(WorldToViewportPoint(position));

        /// <summary>A ray starting on the near plane through the viewport point.</summary>
        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 near = ViewportToLocal(position.x, position.y, nearClipPlane);
            Vector3 dir = orthographic ? Vector3.forward : near.normalized;
            return new Ray(LocalToWorldPoint(near), transform.rotation * dir);
        }

        public Ray ScreenPointToRay(Vector3 position) => ViewportPointToRay(ScreenToViewportPoint(position));

        // ---- matrices (OpenGL convention like Unity: camera space looks down -z) ----

        public Matrix4x4 projectionMatrix
        {
            get
            {
                if (_customProjection.HasValue) return _customProjection.Value;
                float n = nearClipPlane, f = farClipPlane;
                var m = new Matrix4x4();
                if (orthographic)
                {
                    m.m00 = 1f / (orthographicSize * aspect);
                    m.m11 = 1f / orthographicSize;
                    m.m22 = -2f / (f - n);
                    m.m23 = -(f + n) / (f - n);
                    m.m33 = 1f;
                }
                else
                {
                    float t = TanHalfFov;
                    m.m00 = 1f / (t * aspect);
                    m.m11 = 1f / t;
                    m.m22 = -(f + n) / (f - n);
                    m.m23 = -2f * f * n / (f - n);
                    m.m32 = -1f;
                }
                return m;
            }
            set => _customProjection = value;
        }

        // ---- rendering (nothing is drawn) ----

        /// <summary>Raises the render callbacks for this camera; the target texture keeps its pixels.</summary>
        public void Render()
        {
            Camera previous = _current;
            _current = this;
            try
            {
                onPreCull?.Invoke(this);
                gameObject.SendMessage("OnPreCull", SendMessageOptions.DontRequireReceiver);
                onPreRender?.Invoke(this);
                gameObject.SendMessage("OnPreRender", SendMessageOptions.DontRequireReceiver);
                onPostRender?.Invoke(this);
                gameObject.SendMessage("OnPostRender", SendMessageOptions.DontRequireReceiver);
            }
            finally { _current = previous; }
        }

        private static void RenderAllCameras()
        {
            if (onPreCull == null && onPreRender == null && onPostRender == null) return;
            foreach (var cam in allCameras)
            {
                if (cam == null || !cam.isActiveAndEnabled) continue;
                Camera previous = _current;
                _current = cam;
                try
                {
                    onPreCull?.Invoke(cam);
                    onPreRender?.Invoke(cam);
                    onPostRender?.Invoke(cam);
                }
                catch (Exception e) { Debug.LogException(e); }
                finally { _current = previous; }
            }
        }
    }
}
