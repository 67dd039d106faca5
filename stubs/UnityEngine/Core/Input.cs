// Stand-in for Unity: Input reads the state the host sets through EngineHost (mouse, keys, buttons, axes, touches,
// scroll, acceleration, gyro). GetKeyDown/Up, GetMouseButtonDown/Up and GetButtonDown compare the state at the
// start of this frame with the previous frame. Touches set with Began move on to Stationary after a frame; Ended and
// Canceled ones go away. Scroll lasts one frame. Keys, buttons and mouse buttons set between frames are seen from the
// next frame on (the state is sampled at the start of each frame, as in Unity). No device, no input manager (axes/buttons are whatever the host set).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }
    public enum TouchType { Direct = 0, Indirect = 1, Stylus = 2 }

    public partial struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
        public TouchType type { get; set; }
        public float radius { get; set; }
    }

    public partial class Gyroscope
    {
        internal Gyroscope() { }
        public bool enabled { get; set; }
        public Quaternion attitude { get; internal set; } = Quaternion.identity;
        public Vector3 rotationRate { get; internal set; }
        public Vector3 rotationRateUnbiased { get; internal set; }
        public Vector3 gravity { get; internal set; } = new Vector3(0f, -1f, 0f);
        public Vector3 userAcceleration { get; internal set; }
    }

    public partial class Input
    {
        static Vector3 s_MousePosition;
        static readonly bool[] s_Mouse = new bool[7];
        static readonly bool[] s_MouseFrame = new bool[7];
        static readonly bool[] s_MousePrev = new bool[7];
        static readonly HashSet<KeyCode> s_Keys = new HashSet<KeyCode>();
        static HashSet<KeyCode> s_KeysFrame = new HashSet<KeyCode>();
        static HashSet<KeyCode> s_KeysPrev = new HashSet<KeyCode>();
        static readonly Dictionary<KeyCode, int> s_ReleaseAfterFrame = new Dictionary<KeyCode, int>();
        static readonly HashSet<string> s_Buttons = new HashSet<string>();
        static HashSet<string> s_ButtonsFrame = new HashSet<string>();
        static HashSet<string> s_ButtonsPrev = new HashSet<string>();
        static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();
        static Touch[] s_Touches = new Touch[0];
        static Vector2 s_Scroll;
        static Vector3 s_Acceleration;
        static Gyroscope s_Gyro = new Gyroscope();

        public static Vector3 mousePosition => s_MousePosition;
        public static Vector2 mouseScrollDelta => s_Scroll;
        public static Vector3 acceleration => s_Acceleration;
        public static Gyroscope gyro => s_Gyro;
        /// <summary>
        /// Settable here and true by default, unlike Unity, where touchSupported is read-only and
        /// reports whether the device supports touch.
        /// </summary>
        public static bool touchSupported { get; set; } = true;
        public static bool multiTouchEnabled { get; set; } = true;
        public static bool simulateMouseWithTouches { get; set; } = true;

        public static int touchCount => s_Touches.Length;
        public static Touch[] touches => (Touch[])s_Touches.Clone();
        public static Touch GetTouch(int index) => s_Touches[index];

        public static bool GetMouseButton(int button) => button >= 0 && button < s_Mouse.Length && s_MouseFrame[button];
        public static bool GetMouseButtonDown(int button) => button >= 0 && button < s_Mouse.Length && s_MouseFrame[button] && !s_MousePrev[button];
        public static bool GetMouseButtonUp(int button) => button >= 0 && button < s_Mouse.Length && !s_MouseFrame[button] && s_MousePrev[button];

        static int MouseIndex(KeyCode key) => key >= KeyCode.Mouse0 && key <= KeyCode.Mouse6 ? key - KeyCode.Mouse0 : -1;

        public static bool GetKey(KeyCode key)
        {
            int m = MouseIndex(key);
            return m >= 0 ? GetMouseButton(m) : s_KeysFrame.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            int m = MouseIndex(key);
            return m >= 0 ? GetMouseButtonDown(m) : s_KeysFrame.Contains(key) && !s_KeysPrev.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            int m = MouseIndex(key);
            return m >= 0 ? GetMouseButtonUp(m) : !s_KeysFrame.Contains(key) && s_KeysPrev.Contains(key);
        }

        public static bool GetKey(string name) => GetKey(KeyFromName(name));
        public static bool GetKeyDown(string name) => GetKeyDown(KeyFromName(name));
        public static bool GetKeyUp(string name) => GetKeyUp(KeyFromName(name));

        public static bool anyKey
        {
            get
            {
                if (s_KeysFrame.Count > 0) return true;
                foreach (var b in s_MouseFrame) if (b) return true;
                return false;
            }
        }

        public static bool anyKeyDown
        {
            get
            {
                foreach (var k in s_KeysFrame) if (!s_KeysPrev.Contains(k)) return true;
                for (int i = 0; i < s_Mouse.Length; i++) if (s_MouseFrame[i] && !s_MousePrev[i]) return true;
                return false;
            }
        }

        /// <summary>
        /// An axis name the host never set reads 0 here, unlike Unity, which throws an
        /// ArgumentException for an axis that is not set up in the input manager.
        /// </summary>
        public static float GetAxis(string axisName) => s_Axes.TryGetValue(axisName, out var v) ? v : 0f;
        /// <summary>
        /// A button name the host never set reads false here, unlike Unity, which throws an
        /// ArgumentException for a button that is not set up in the input manager.
        /// </summary>
        public static bool GetButtonDown(string buttonName) => s_ButtonsFrame.Contains(buttonName) && !s_ButtonsPrev.Contains(buttonName);

        internal static KeyCode KeyFromName(string name)
        {
            if (string.IsNullOrEmpty(name)) throw new ArgumentException("Input Key named: " + name + " is unknown");
            string n = name.ToLowerInvariant();
            if (n.Length == 1)
            {
                char c = n[0];
                if (c >= 'a' && c <= 'z') return KeyCode.A + (c - 'a');
                if (c >= '0' && c <= '9') return KeyCode.Alpha0 + (c - '0');
                // Any other single character is cast straight to a KeyCode, even one with no
                // defined member, and no exception is thrown, unlike Unity, which throws an
                // ArgumentException for a key name it does not know.
                return (KeyCode)c;
            }
            if (n.StartsWith("[") && n.EndsWith("]") && n.Length == 3 && char.IsDigit(n[1])) return KeyCode.Keypad0 + (n[1] - '0');
            if (n.StartsWith("f") && int.TryParse(n.Substring(1), out int f) && f >= 1 && f <= 15) return KeyCode.F1 + (f - 1);
            if (n.StartsWith("mouse ") && int.TryParse(n.Substring(6), out int mb) && mb >= 0 && mb <= 6) return KeyCode.Mouse0 + mb;
            switch (n)
            {
                case "space": return KeyCode.Space;
                case "return": return KeyCode.Return;
                case "enter": return KeyCode.KeypadEnter;
                case "escape": return KeyCode.Escape;
                case "backspace": return KeyCode.Backspace;
                case "tab": return KeyCode.Tab;
                case "delete": return KeyCode.Delete;
                case "insert": return KeyCode.Insert;
                case "home": return KeyCode.Home;
                case "end": return KeyCode.End;
                case "page up": return KeyCode.PageUp;
                case "page down": return KeyCode.PageDown;
                case "up": return KeyCode.UpArrow;
                case "down": return KeyCode.DownArrow;
                case "left": return KeyCode.LeftArrow;
                case "right": return KeyCode.RightArrow;
                case "left shift": return KeyCode.LeftShift;
                case "right shift": return KeyCode.RightShift;
                case "left ctrl": return KeyCode.LeftControl;
                case "right ctrl": return KeyCode.RightControl;
                case "left alt": return KeyCode.LeftAlt;
                case "right alt": return KeyCode.RightAlt;
                case "left cmd": return KeyCode.LeftCommand;
                case "right cmd": return KeyCode.RightCommand;
                case "caps lock": return KeyCode.CapsLock;
                case "numlock": return KeyCode.Numlock;
                case "pause": return KeyCode.Pause;
            }
            throw new ArgumentException("Input Key named: " + name + " is unknown");
        }

        // ---- host side (EngineHost calls these) ----
        internal static void SetMousePosition(Vector3 p) => s_MousePosition = p;
        internal static void SetMouseButton(int button, bool down) { if (button >= 0 && button < s_Mouse.Length) s_Mouse[button] = down; }

        internal static void SetKey(KeyCode key, bool down)
        {
            int m = MouseIndex(key);
            if (m >= 0) { SetMouseButton(m, down); return; }
            if (down) s_Keys.Add(key); else s_Keys.Remove(key);
            s_ReleaseAfterFrame.Remove(key);
        }

        internal static void PressKey(KeyCode key)
        {
            SetKey(key, true);
            s_ReleaseAfterFrame[key] = Time.frameCount;
        }

        internal static void SetAxis(string name, float value) => s_Axes[name] = value;
        internal static void SetButton(string name, bool down) { if (down) s_Buttons.Add(name); else s_Buttons.Remove(name); }
        internal static void SetTouches(Touch[] touches) => s_Touches = touches == null ? new Touch[0] : (Touch[])touches.Clone();
        internal static void SetScroll(Vector2 delta) => s_Scroll = delta;
        internal static void SetAcceleration(Vector3 a) => s_Acceleration = a;

        internal static void SetGyro(Quaternion attitude, Vector3 rotationRate, Vector3 gravity, Vector3 userAcceleration)
        {
            s_Gyro.attitude = attitude;
            s_Gyro.rotationRate = rotationRate;
            s_Gyro.rotationRateUnbiased = rotationRate;
            s_Gyro.gravity = gravity;
            s_Gyro.userAcceleration = userAcceleration;
        }

        internal static void BeginFrame()
        {
            Array.Copy(s_MouseFrame, s_MousePrev, s_Mouse.Length);
            Array.Copy(s_Mouse, s_MouseFrame, s_Mouse.Length);
            s_KeysPrev = s_KeysFrame;
            s_KeysFrame = new HashSet<KeyCode>(s_Keys);
            s_ButtonsPrev = s_ButtonsFrame;
            s_ButtonsFrame = new HashSet<string>(s_Buttons);
        }

        internal static void EndFrame()
        {
            foreach (var p in new List<KeyValuePair<KeyCode, int>>(s_ReleaseAfterFrame))
                if (Time.frameCount > p.Value) { s_Keys.Remove(p.Key); s_ReleaseAfterFrame.Remove(p.Key); }
            s_Scroll = Vector2.zero;
            var next = new List<Touch>();
            foreach (var t in s_Touches)
            {
                if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) continue;
                var n = t;
                if (n.phase == TouchPhase.Began || n.phase == TouchPhase.Moved) { n.phase = TouchPhase.Stationary; n.deltaPosition = Vector2.zero; }
                next.Add(n);
            }
            s_Touches = next.ToArray();
        }

        internal static void Reset()
        {
            s_MousePosition = Vector3.zero;
            Array.Clear(s_Mouse, 0, s_Mouse.Length);
            Array.Clear(s_MouseFrame, 0, s_Mouse.Length);
            Array.Clear(s_MousePrev, 0, s_Mouse.Length);
            s_Keys.Clear(); s_KeysFrame = new HashSet<KeyCode>(); s_KeysPrev = new HashSet<KeyCode>();
            s_ReleaseAfterFrame.Clear();
            s_Buttons.Clear(); s_ButtonsFrame = new HashSet<string>(); s_ButtonsPrev = new HashSet<string>();
            s_Axes.Clear();
            s_Touches = new Touch[0];
            s_Scroll = Vector2.zero;
            s_Acceleration = Vector3.zero;
            s_Gyro = new Gyroscope();
            touchSupported = true; multiTouchEnabled = true; simulateMouseWithTouches = true;
        }
    }
}
