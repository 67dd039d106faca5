// Stand-in for Unity: SceneManager and Scene. A scene is made by the builder the host registered for its name or
// build index (EngineHost.RegisterScene), or is one that a loaded AssetBundle holds (loaded empty: its contents are
// not modelled); any other scene is refused as in Unity (an error; LoadSceneAsync returns null, LoadScene loads
// nothing). Loads (LoadScene and LoadSceneAsync) complete at the start of the next frame as in Unity: Single destroys
// the objects of the loaded scenes (not the DontDestroyOnLoad ones), then the builder runs (Awake/OnEnable as objects
// are added; Start in that frame), then sceneLoaded is raised. Objects belong to the scene being built, else to the
// active scene. No scene files.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }
    public enum UnloadSceneOptions { None = 0, UnloadAllEmbeddedSceneObjects = 1 }

    public partial struct Scene : IEquatable<Scene>
    {
        internal int m_Handle;
        internal Scene(int handle) { m_Handle = handle; }

        SceneManager.SceneData Data => SceneManager.Data(m_Handle);

        public int handle => m_Handle;
        public string name => Data?.Name;
        public string path => Data?.Path;
        public int buildIndex => Data?.BuildIndex ?? -1;
        public bool isLoaded => Data?.Loaded ?? false;
        public bool isDirty => false;
        public bool IsValid() => Data != null;

        public GameObject[] GetRootGameObjects()
        {
            var list = new List<GameObject>();
            GetRootGameObjects(list);
            return list.ToArray();
        }

        public void GetRootGameObjects(List<GameObject> rootGameObjects)
        {
            rootGameObjects.Clear();
            if (!IsValid()) return;
            foreach (var go in Lifecycle.AllGameObjects())
                if (go.transform.m_Parent == null && go.m_SceneHandle == m_Handle) rootGameObjects.Add(go);
        }

        public static bool operator ==(Scene lhs, Scene rhs) => lhs.m_Handle == rhs.m_Handle;
        public static bool operator !=(Scene lhs, Scene rhs) => lhs.m_Handle != rhs.m_Handle;
        public bool Equals(Scene other) => m_Handle == other.m_Handle;
        public override bool Equals(object other) => other is Scene s && s.m_Handle == m_Handle;
        public override int GetHashCode() => m_Handle;
        public override string ToString() => name ?? "";
    }

    public partial class SceneManager
    {
        internal sealed class SceneData
        {
            public int Handle;
            public string Name;
            public string Path;
            public int BuildIndex;
            public bool Loaded = true;
        }

        sealed class Builder
        {
            public string Name;
            public int BuildIndex;
            public Action Build;
        }

        sealed class Request
        {
            public bool Unload;
            public string Name;
            public int Index = -1;
            public int Handle;
            public LoadSceneMode Mode;
            public AsyncOperation Op;
        }

        static readonly List<Builder> s_Builders = new List<Builder>();
        static readonly List<SceneData> s_Loaded = new List<SceneData>();
        static readonly List<Request> s_Pending = new List<Request>();
        static SceneData s_DontDestroy;
        static int s_NextHandle = 1;
        static int s_Active;
        static int s_Building;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        public static int sceneCountInBuildSettings
        {
            get
            {
                int n = 0;
                foreach (var b in s_Builders) if (b.BuildIndex >= n) n = b.BuildIndex + 1;
                return n;
            }
        }

        // ---- internal ----
        static SceneData NewScene(string name, int buildIndex)
        {
            // The path is built from the name directly under Assets, unlike Unity, which gives the
            // scene's real asset path, possibly inside a subfolder.
            return new SceneData { Handle = s_NextHandle++, Name = name, BuildIndex = buildIndex, Path = "Assets/" + name + ".unity" };
        }

        internal static SceneData Data(int handle)
        {
            if (handle == 0) return null;
            foreach (var d in s_Loaded) if (d.Handle == handle) return d;
            if (s_DontDestroy != null && s_DontDestroy.Handle == handle) return s_DontDestroy;
            return null;
        }

        internal static void Register(string name, int buildIndex, Action build)
        {
            s_Builders.RemoveAll(b => b.Name == name || (buildIndex >= 0 && b.BuildIndex == buildIndex));
            s_Builders.Add(new Builder { Name = name, BuildIndex = buildIndex, Build = build });
        }

        internal static void Reset()
        {
            s_Builders.Clear();
            s_Loaded.Clear();
            s_Pending.Clear();
            s_DontDestroy = null;
            sceneLoaded = null;
            sceneUnloaded = null;
            activeSceneChanged = null;
            s_Building = 0;
            var first = NewScene("Untitled", -1);
            s_Loaded.Add(first);
            s_Active = first.Handle;
        }

        static SceneManager()
        {
            if (s_Loaded.Count == 0)
            {
                var first = NewScene("Untitled", -1);
                s_Loaded.Add(first);
                s_Active = first.Handle;
            }
        }

        internal static int HandleForNewObject()
        {
            EnsureInit();
            return s_Building != 0 ? s_Building : s_Active;
        }

        static void EnsureInit() { if (s_Loaded.Count == 0) Reset(); }

        internal static Scene SceneFromHandle(int handle) => new Scene(handle);

        internal static void MoveToDontDestroyOnLoad(GameObject go)
        {
            if (s_DontDestroy == null) s_DontDestroy = new SceneData { Handle = s_NextHandle++, Name = "DontDestroyOnLoad", BuildIndex = -1, Path = "" };
            Lifecycle.SetSceneRecursive(go.transform, s_DontDestroy.Handle);
        }

        internal static int RootIndex(Transform t)
        {
            int i = 0, h = t.m_GameObject.m_SceneHandle;
            foreach (var go in Lifecycle.AllGameObjects())
            {
                if (go.transform.m_Parent != null || go.m_SceneHandle != h) continue;
                if (go.transform == (object)t) return i;
                i++;
            }
            return 0;
        }

        static Builder FindBuilder(string name, int index)
        {
            foreach (var b in s_Builders)
            {
                if (name != null && (b.Name == name || name.EndsWith("/" + b.Name + ".unity") || name.EndsWith("/" + b.Name))) return b;
                if (name == null && index >= 0 && b.BuildIndex == index) return b;
            }
            return null;
        }

        static void RaiseSafe(Action a)
        {
            try { a(); } catch (Exception e) { Debug.LogException(e); }
        }

        /// <summary>Runs the loads and unloads asked for before this frame (called at the start of each frame).</summary>
        internal static void ProcessPending()
        {
            while (s_Pending.Count > 0)
            {
                var r = s_Pending[0];
                if (r.Op != null && !r.Op.allowSceneActivation && !r.Unload) { r.Op.m_Progress = 0.9f; break; }
                s_Pending.RemoveAt(0);
                if (r.Unload) DoUnload(r.Handle);
                else DoLoad(r.Name, r.Index, r.Mode);
                r.Op?.MarkDone();
            }
        }

        static void DoLoad(string name, int index, LoadSceneMode mode)
        {
            var builder = FindBuilder(name, index);
            string sceneName = builder?.Name ?? name ?? ("Scene" + index);
            int buildIndex = builder?.BuildIndex ?? (name == null ? index : -1);
            var data = NewScene(sceneName, buildIndex);
            if (mode == LoadSceneMode.Single)
            {
                foreach (var old in s_Loaded.ToArray()) DoUnload(old.Handle, force: true);
                var previous = new Scene(s_Active);
                s_Loaded.Add(data);
                s_Active = data.Handle;
                RaiseSafe(() => activeSceneChanged?.Invoke(previous, new Scene(data.Handle)));
            }
            else s_Loaded.Add(data);
            int wasBuilding = s_Building;
            s_Building = data.Handle;
            // A scene found only in a loaded AssetBundle has no builder, so it loads with no
            // objects, unlike Unity, which creates the objects that the scene holds.
            try { if (builder?.Build != null) builder.Build(); }
            catch (Exception e) { Debug.LogException(e); }
            finally { s_Building = wasBuilding; }
            RaiseSafe(() => sceneLoaded?.Invoke(new Scene(data.Handle), mode));
        }

        static bool DoUnload(int handle, bool force = false)
        {
            var data = Data(handle);
            if (data == null || data == s_DontDestroy || !s_Loaded.Contains(data)) return false;
            if (!force && s_Loaded.Count == 1)
            {
                Debug.LogWarning("Unloading the last loaded scene " + data.Name + " is not supported.");
                return false;
            }
            foreach (var go in new Scene(handle).GetRootGameObjects()) Lifecycle.DestroyNow(go);
            data.Loaded = false;
            s_Loaded.Remove(data);
            if (s_Active == handle && s_Loaded.Count > 0 && !force)
            {
                s_Active = s_Loaded[0].Handle;
                var now = new Scene(s_Active);
                RaiseSafe(() => activeSceneChanged?.Invoke(new Scene(handle), now));
            }
            RaiseSafe(() => sceneUnloaded?.Invoke(new Scene(handle)));
            return true;
        }

        // ---- public API ----
        public static Scene GetActiveScene() { EnsureInit(); return new Scene(s_Active); }

        public static Scene GetSceneByName(string name)
        {
            foreach (var d in s_Loaded) if (d.Name == name || d.Path == name) return new Scene(d.Handle);
            return new Scene(0);
        }

        public static Scene GetSceneByBuildIndex(int buildIndex)
        {
            foreach (var d in s_Loaded) if (d.BuildIndex == buildIndex) return new Scene(d.Handle);
            return new Scene(0);
        }

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(int sceneBuildIndex) => LoadScene(sceneBuildIndex, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode) { if (CanLoad(sceneName, -1)) s_Pending.Add(new Request { Name = sceneName, Mode = mode }); }
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) { if (CanLoad(null, sceneBuildIndex)) s_Pending.Add(new Request { Index = sceneBuildIndex, Mode = mode }); }

        /// <summary>A scene in the build (a registered builder) or in a loaded AssetBundle; else Unity's error.</summary>
        static bool CanLoad(string name, int index)
        {
            if (FindBuilder(name, index) != null || (name != null && AssetBundle.HoldsScene(name))) return true;
            Debug.LogError("Scene '" + (name ?? index.ToString()) + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
            return false;
        }

        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => LoadSceneAsync(sceneBuildIndex, LoadSceneMode.Single);

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            if (!CanLoad(sceneName, -1)) return null;
            var op = new AsyncOperation();
            s_Pending.Add(new Request { Name = sceneName, Mode = mode, Op = op });
            return op;
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode)
        {
            if (!CanLoad(null, sceneBuildIndex)) return null;
            var op = new AsyncOperation();
            s_Pending.Add(new Request { Index = sceneBuildIndex, Mode = mode, Op = op });
            return op;
        }

        [Obsolete] public static bool UnloadScene(string sceneName) => DoUnload(GetSceneByName(sceneName).handle);
        [Obsolete] public static bool UnloadScene(int sceneBuildIndex) => DoUnload(GetSceneByBuildIndex(sceneBuildIndex).handle);
        [Obsolete] public static bool UnloadScene(Scene scene) => DoUnload(scene.handle);

        public static AsyncOperation UnloadSceneAsync(string sceneName) => UnloadSceneAsync(GetSceneByName(sceneName));
        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex) => UnloadSceneAsync(GetSceneByBuildIndex(sceneBuildIndex));

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            if (!scene.IsValid() || !scene.isLoaded) return null;
            var op = new AsyncOperation();
            s_Pending.Add(new Request { Unload = true, Handle = scene.handle, Op = op });
            return op;
        }

        /// <summary>
        /// options is ignored, unlike Unity, where UnloadAllEmbeddedSceneObjects also unloads the
        /// objects embedded in the scene.
        /// </summary>
        public static AsyncOperation UnloadSceneAsync(Scene scene, UnloadSceneOptions options) => UnloadSceneAsync(scene);

        public static void MoveGameObjectToScene(GameObject go, Scene scene)
        {
            if (go == null || !scene.IsValid()) throw new ArgumentException("Could not move the GameObject to an invalid scene.");
            if (go.transform.m_Parent != null)
            {
                Debug.LogError("Gameobject is not a root in a scene");
                return;
            }
            Lifecycle.SetSceneRecursive(go.transform, scene.handle);
        }
    }
}
