// Stand-in for Unity: devices of the machine. WebCamTexture.devices are named by the environment variable
// UNITY_WEBCAM_DEVICES (comma-separated; default one device "Stand-in Camera"); a WebCamTexture plays blank (black)
// frames of its requested size (640x480 by default); its video rotation and mirroring come from the public statics
// StandInVideoRotationAngle / StandInVideoVerticallyMirrored (host settings for tests). SystemInfo describes the
// stand-in machine (with a gyroscope, fed by EngineHost.SetGyro); Cursor keeps state only.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WebCamKind { WideAngle = 1, Telephoto = 2, ColorAndDepth = 3, UltraWideAngle = 4 }

    public partial struct WebCamDevice
    {
        internal string m_Name;

        public string name => m_Name;
        /// <summary>
        /// Every device reports WideAngle here. Unity reports the kind of the actual camera.
        /// </summary>
        public WebCamKind kind => WebCamKind.WideAngle;
    }

    public partial class WebCamTexture : Texture
    {
        /// <summary>Host setting (not in Unity): the videoRotationAngle every webcam texture reports.</summary>
        public static int StandInVideoRotationAngle { get; set; }
        /// <summary>Host setting (not in Unity): the videoVerticallyMirrored every webcam texture reports.</summary>
        public static bool StandInVideoVerticallyMirrored { get; set; }

        static WebCamTexture() { EngineHost.ResetHooks += () => { StandInVideoRotationAngle = 0; StandInVideoVerticallyMirrored = false; }; }

        public static WebCamDevice[] devices
        {
            get
            {
                string env = Environment.GetEnvironmentVariable("UNITY_WEBCAM_DEVICES");
                var names = env == null ? new[] { "Stand-in Camera" } : env.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                var list = new List<WebCamDevice>();
                foreach (var n in names)
                {
                    string t = n.Trim();
                    if (t.Length > 0) list.Add(new WebCamDevice { m_Name = t });
                }
                return list.ToArray();
            }
        }

        private bool _playing;

        public WebCamTexture() : this("", 0, 0, 0) { }
        public WebCamTexture(string deviceName) : this(deviceName, 0, 0, 0) { }
        public WebCamTexture(int requestedWidth, int requestedHeight) : this("", requestedWidth, requestedHeight, 0) { }
        public WebCamTexture(int requestedWidth, int requestedHeight, int requestedFPS) : this("", requestedWidth, requestedHeight, requestedFPS) { }
        public WebCamTexture(string deviceName, int requestedWidth, int requestedHeight) : this(deviceName, requestedWidth, requestedHeight, 0) { }

        public WebCamTexture(string deviceName, int requestedWidth, int requestedHeight, int requestedFPS)
        {
            this.deviceName = deviceName;
            this.requestedWidth = requestedWidth;
            this.requestedHeight = requestedHeight;
            this.requestedFPS = requestedFPS;
        }

        public string deviceName { get; set; }
        public int requestedWidth { get; set; }
        public int requestedHeight { get; set; }
        public float requestedFPS { get; set; }
        public bool isPlaying => _playing;
        /// <summary>
        /// This is true on every frame while playing. In Unity it is true only on frames where the
        /// camera delivered a new image.
        /// </summary>
        public bool didUpdateThisFrame => _playing;
        public int videoRotationAngle => StandInVideoRotationAngle;
        public bool videoVerticallyMirrored => StandInVideoVerticallyMirrored;

        /// <summary>The device to use: the named one, else the first; false when no device exists.</summary>
        private bool ResolveDevice()
        {
            var all = devices;
            if (all.Length == 0) return false;
            if (string.IsNullOrEmpty(deviceName)) { deviceName = all[0].name; return true; }
            foreach (var d in all) if (d.name == deviceName) return true;
            return false;
        }

        public void Play()
        {
            if (!ResolveDevice())
            {
                Debug.LogError("Cannot start the web camera: no device named '" + deviceName + "'");
                return;
            }
            if (!_playing)
            {
                Allocate(requestedWidth > 0 ? requestedWidth : 640, requestedHeight > 0 ? requestedHeight : 480);
                for (int i = 0; i < _pixels.Length; i++) _pixels[i] = new Color32(0, 0, 0, 255);
            }
            _playing = true;
        }

        public void Pause() => _playing = false;
        public void Stop() => _playing = false;

        public Color GetPixel(int x, int y) => x >= 0 && y >= 0 && x < _width && y < _height ? (Color)_pixels[y * _width + x] : new Color(0, 0, 0, 1);

        public Color[] GetPixels()
        {
            var r = new Color[_pixels.Length];
            for (int i = 0; i < r.Length; i++) r[i] = _pixels[i];
            return r;
        }

        public Color32[] GetPixels32() => (Color32[])_pixels.Clone();
        public Color32[] GetPixels32(Color32[] colors)
        {
            if (colors == null || colors.Length != _pixels.Length) return GetPixels32();
            Array.Copy(_pixels, colors, colors.Length);
            return colors;
        }
    }

    public sealed partial class SystemInfo
    {
        /// <summary>
        /// The value is lowercase hex of a SHA-1 (40 characters) of the machine name, so it is the
        /// same on each run on one machine. Unity takes the identifier from the platform.
        /// </summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                using (var sha = System.Security.Cryptography.SHA1.Create())
                {
                    byte[] h = sha.ComputeHash(System.Text.Encoding.UTF8.GetBytes("stand-in:" + Environment.MachineName));
                    return BitConverter.ToString(h).Replace("-", "").ToLowerInvariant();
                }
            }
        }

        public static string deviceName => Environment.MachineName;
        public static bool supportsGyroscope => true;
    }

    public enum CursorMode { Auto = 0, ForceSoftware = 1 }

    public enum CursorLockMode { None = 0, Locked = 1, Confined = 2 }

    public partial class Cursor
    {
        static Cursor() { EngineHost.ResetHooks += () => { visible = true; lockState = CursorLockMode.None; CurrentTexture = null; }; }

        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
        internal static Texture2D CurrentTexture { get; private set; }
        internal static Vector2 CurrentHotspot { get; private set; }

        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
        {
            CurrentTexture = texture;
            CurrentHotspot = hotspot;
        }
    }
}
