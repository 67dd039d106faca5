// Stand-in for Unity: Resources reads files under a Resources folder (UNITY_RESOURCES_PATH, else
// <AppContext.BaseDirectory>/Resources; EngineHost.SetResourcesPath in tests). A ScriptableObject or component type
// is read from <path>.json through JsonUtility.FromJsonOverwrite (a component comes on a prefab asset GameObject; a
// top-level "$type":"Namespace.Type" names the component the prefab holds, so a load by a base type finds it);
// TextAsset from <path>.txt/.json/.csv/.bytes/... (text and bytes). Loaded assets are cached per path and type
// until EngineHost.Reset. Missing files give null. Other types (textures...) only through the partial method
// LoadOtherAsset that another area may implement. No asset database; of a prefab, only the loaded component and the
// components it refers to (ResourcesPrefabComponents.cs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public partial class TextAsset : Object
    {
        internal byte[] m_Bytes;
        string m_Text;

        public TextAsset() : this("") { }

        public TextAsset(string text)
        {
            m_Text = text ?? "";
            m_Bytes = Encoding.UTF8.GetBytes(m_Text);
        }

        internal TextAsset(byte[] bytes)
        {
            m_Bytes = bytes ?? new byte[0];
        }

        public string text
        {
            get
            {
                if (m_Text == null)
                {
                    int start = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
                    m_Text = Encoding.UTF8.GetString(m_Bytes, start, m_Bytes.Length - start);
                }
                return m_Text;
            }
        }

        public byte[] bytes => m_Bytes;
        public override string ToString() => text;
    }

    public sealed partial class ResourceRequest : AsyncOperation
    {
        internal Object m_Asset;
        public Object asset => m_Asset;
        protected internal override bool IsDoneNow() => true;
    }

    public sealed partial class Resources
    {
        static string s_Root;
        static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();

        static readonly string[] TextExtensions = { ".txt", ".json", ".csv", ".bytes", ".xml", ".html", ".htm", ".yaml", ".fnt", ".md" };

        internal static void SetRoot(string path) { s_Root = path; s_Cache.Clear(); }
        internal static void Reset() => s_Cache.Clear();

        internal static string Root
        {
            get
            {
                if (!string.IsNullOrEmpty(s_Root)) return s_Root;
                var env = Environment.GetEnvironmentVariable("UNITY_RESOURCES_PATH");
                if (!string.IsNullOrEmpty(env)) return env;
                return Path.Combine(AppContext.BaseDirectory, "Resources");
            }
        }

        static string Find(string path, params string[] extensions)
        {
            string basePath = Path.Combine(Root, path.Replace('\\', '/'));
            foreach (var ext in extensions)
                if (File.Exists(basePath + ext)) return basePath + ext;
            return null;
        }

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (path == null) return null;
            string key = systemTypeInstance.FullName + "|" + path;
            if (s_Cache.TryGetValue(key, out var cached) && cached != null) return cached;
            var obj = LoadUncached(path, systemTypeInstance);
            if (obj != null) s_Cache[key] = obj;
            return obj;
        }

        static Object LoadUncached(string path, Type type)
        {
            if (typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract)
            {
                var file = Find(path, ".json", ".asset");
                if (file == null) return null;
                var so = ScriptableObject.CreateUninitialized(type);
                JsonUtility.FromJsonOverwrite(File.ReadAllText(file), so);
                so.name = Path.GetFileName(path);
                Lifecycle.StartScriptableObject(so);
                return so;
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                var file = Find(path, ".json", ".prefab");
                if (file == null) return null;
                string json = File.ReadAllText(file);
                Type held = PrefabComponentType(json, type);
                if (held == null || held.IsAbstract) return null;
                var go = EngineHost.NewPrefab(Path.GetFileName(path));
                var c = go.GetComponent(held) ?? go.AddComponent(held);
                JsonUtility.FromJsonOverwrite(json, c);
                ReadPrefabComponents(c, json);
                return c;
            }
            // An untyped Load (type Object) finds only text files here, unlike Unity, which
            // returns whatever asset lies at the path, such as a prefab GameObject or a texture.
            if (type == typeof(TextAsset) || type == typeof(Object))
            {
                var file = Find(path, TextExtensions);
                if (file == null) return null;
                var ta = new TextAsset(File.ReadAllBytes(file));
                ta.name = Path.GetFileName(path);
                return ta;
            }
            return LoadOther(path, type);
        }

        /// <summary>Other asset types (textures...): another area may read them by implementing LoadOtherAsset.</summary>
        static Object LoadOther(string path, Type type)
        {
            Object result = null;
            LoadOtherAsset(path, type, ref result);
            return result;
        }

        static partial void LoadOtherAsset(string path, Type type, ref Object result);

        /// <summary>Other components of a prefab asset that the loaded component refers to (ResourcesPrefabComponents.cs).</summary>
        static partial void ReadPrefabComponents(Component component, string json);

        public static T[] LoadAll<T>(string path) where T : Object
        {
            var list = new List<T>();
            foreach (var o in LoadAll(path, typeof(T))) if (o is T t) list.Add(t);
            return list.ToArray();
        }

        public static Object[] LoadAll(string path) => LoadAll(path, typeof(Object));

        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            var list = new List<Object>();
            string dir = Path.Combine(Root, path ?? "");
            if (!Directory.Exists(dir)) return list.ToArray();
            var seen = new HashSet<string>();
            foreach (var f in Directory.GetFiles(dir, "*", SearchOption.AllDirectories))
            {
                string rel = Path.GetRelativePath(Root, f).Replace('\\', '/');
                string noExt = rel.Substring(0, rel.Length - Path.GetExtension(rel).Length);
                if (!seen.Add(noExt)) continue;
                var o = Load(noExt, systemTypeInstance);
                if (o != null) list.Add(o);
            }
            return list.ToArray();
        }

        public static ResourceRequest LoadAsync(string path) => LoadAsync(path, typeof(Object));
        public static ResourceRequest LoadAsync<T>(string path) where T : Object => LoadAsync(path, typeof(T));
        /// <summary>
        /// The asset is loaded before the request is returned, so the request is done at once,
        /// unlike Unity, whose request completes in a later frame.
        /// </summary>
        public static ResourceRequest LoadAsync(string path, Type type) => new ResourceRequest { m_Asset = Load(path, type) };

        public static AsyncOperation UnloadUnusedAssets()
        {
            // Frees nothing and leaves the cache of loaded assets intact, unlike Unity, which
            // unloads the assets no object refers to any more.
            var op = new AsyncOperation();
            op.MarkDone();
            return op;
        }

        /// <summary>
        /// Always null, unlike Unity, which returns its built-in assets, such as the default font.
        /// </summary>
        public static T GetBuiltinResource<T>(string path) where T : Object => null;
        public static Object[] FindObjectsOfTypeAll(Type type) => Lifecycle.FindObjects(type, true, false).ToArray();
        public static T[] FindObjectsOfTypeAll<T>() where T : Object => Object.FindObjectsOfType<T>(true);
    }
}
