// Stand-in for Unity: the host API - what the engine does on its own in Unity (run frames, load registered scenes,
// feed input, reset between tests) exposed to the host program and the tests. Not a Unity type.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static partial class EngineHost
    {
        /// <summary>URLs passed to Application.OpenURL since the last Reset.</summary>
        public static readonly List<string> OpenedUrls = new List<string>();

        /// <summary>Every log line written since the last Reset (with its "Warning: "/"Error: " prefix).</summary>
        public static readonly List<string> LogHistory = new List<string>();

        /// <summary>Exceptions logged (thrown by messages, coroutines, ...) since the last Reset.</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();

        /// <summary>Set by Application.Quit.</summary>
        public static bool QuitRequested { get; internal set; }
        public static int ExitCode { get; internal set; }

        internal static event Action ResetHooks;
        internal static event Action AfterFixedUpdate;
        internal static event Action BeforeUpdate;

        internal static void RaiseAfterFixedUpdate() => Lifecycle.Raise(AfterFixedUpdate);
        internal static void RaiseBeforeUpdate() => Lifecycle.Raise(BeforeUpdate);

        internal static void RecordLog(LogType type, string line) => LogHistory.Add(line);
        internal static void RecordException(Exception e) { if (e != null) lock (Exceptions) Exceptions.Add(e); }

        /// <summary>Destroys every object, clears scenes, time, input and logs, reloads PlayerPrefs from their file,
        /// then raises ResetHooks so the other areas clear their statics.</summary>
        public static void Reset()
        {
            Lifecycle.DestroyAll();
            Coroutines.Reset();
            Invoker.Reset();
            SceneManager.Reset();
            Time.Reset();
            Input.Reset();
            Screen.Reset();
            Application.Reset();
            Debug.isDebugBuild = false;
            PlayerPrefs.Unload();
            Resources.Reset();
            RectTransform.ResetStatics();
            OpenedUrls.Clear();
            LogHistory.Clear();
            Exceptions.Clear();
            QuitRequested = false;
            ExitCode = 0;
            Lifecycle.Raise(ResetHooks);
        }

        /// <summary>One frame: deltaTime = 1/60 s x timeScale, one FixedUpdate step.</summary>
        public static void RunFrame() => Lifecycle.RunFrame();

        public static void RunFrames(int n)
        {
            for (int i = 0; i < n; i++) RunFrame();
        }

        /// <summary>Runs frames until that much game time has passed (unscaled time when timeScale is 0).</summary>
        public static void RunSeconds(float seconds)
        {
            float start = Time.time, ustart = Time.unscaledTime;
            const float eps = 1e-5f;
            int guard = 0;
            while (guard++ < 10_000_000)
            {
                if (Time.timeScale > 0f ? Time.time - start >= seconds - eps : Time.unscaledTime - ustart >= seconds - eps) break;
                RunFrame();
            }
        }

        /// <summary>Registers the builder of a scene: it creates the scene's GameObjects when the scene is loaded.</summary>
        public static void RegisterScene(string name, int buildIndex, Action build) => SceneManager.Register(name, buildIndex, build);

        /// <summary>Makes an empty prefab asset: it and the objects parented under it get no Awake/Start, are not
        /// found by Find/FindObjectsOfType and belong to no scene; Instantiate makes live copies.</summary>
        public static GameObject NewPrefab(string name, params Type[] components)
        {
            bool was = Lifecycle.CreatingPrefab;
            Lifecycle.CreatingPrefab = true;
            try { return new GameObject(name, components); }
            finally { Lifecycle.CreatingPrefab = was; }
        }

        // ---- persistent listeners (what a scene file holds for a UnityEvent) ----
        public static void AddPersistentListener(UnityEvent ev, UnityAction call) => ev.AddPersistent(call, null);
        public static void AddPersistentListener<T0>(UnityEvent<T0> ev, UnityAction<T0> call) => ev.AddPersistent(call, null);
        public static void AddPersistentListener<T0, T1>(UnityEvent<T0, T1> ev, UnityAction<T0, T1> call) => ev.AddPersistent(call, null);
        public static void AddPersistentListener<T0, T1, T2>(UnityEvent<T0, T1, T2> ev, UnityAction<T0, T1, T2> call) => ev.AddPersistent(call, null);
        /// <summary>A persistent listener with a fixed argument (any event; the event's own arguments are ignored).</summary>
        public static void AddPersistentListener<TArg>(UnityEventBase ev, UnityAction<TArg> call, TArg argument) => ev.AddPersistent(call, new object[] { argument });
        public static void AddPersistentVoidListener(UnityEventBase ev, UnityAction call) => ev.AddPersistent(call, new object[0]);

        // ---- settings ----
        public static void SetScreenSize(int width, int height)
        {
            if (width == Screen.width && height == Screen.height) return;
            Screen.SetSize(width, height);
            foreach (var go in Lifecycle.AllGameObjects())
                if (go.transform is RectTransform rt && !(rt.m_Parent is RectTransform)) rt.NotifyDimensionsChanged();
        }

        /// <summary>Folder of Application.persistentDataPath (PlayerPrefs file included); null: back to the default.</summary>
        public static void SetPersistentDataPath(string path)
        {
            Application.s_PersistentOverride = path;
            PlayerPrefs.Unload();
        }

        /// <summary>Folder that Resources.Load reads; null: back to the default.</summary>
        public static void SetResourcesPath(string path) => Resources.SetRoot(path);

        /// <summary>Debug.isDebugBuild: true as in a development build, false (the default) as in a release build.</summary>
        public static void SetDebugBuild(bool debugBuild) => Debug.isDebugBuild = debugBuild;

        // ---- input ----
        public static void SetMousePosition(Vector3 p) => Input.SetMousePosition(p);
        public static void SetMouseButton(int button, bool down) => Input.SetMouseButton(button, down);
        public static void SetKey(KeyCode key, bool down) => Input.SetKey(key, down);
        public static void PressKey(KeyCode key) => Input.PressKey(key);
        public static void SetAxis(string name, float value) => Input.SetAxis(name, value);
        public static void SetButton(string name, bool down) => Input.SetButton(name, down);
        public static void SetTouches(params Touch[] touches) => Input.SetTouches(touches);
        public static void SetScroll(Vector2 delta) => Input.SetScroll(delta);
        public static void SetAcceleration(Vector3 a) => Input.SetAcceleration(a);

        public static void SetGyro(Quaternion attitude, Vector3 rotationRate, Vector3 gravity, Vector3 userAcceleration) =>
            Input.SetGyro(attitude, rotationRate, gravity, userAcceleration);
    }
}
