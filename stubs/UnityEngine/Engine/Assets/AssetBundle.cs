// Stand-in for Unity: AssetBundle holds the bytes it was made from. Its assets come from a plain
// text manifest of the stand-in's own (any other bytes give a bundle with no assets):
//   UnityStandInAssetBundle
//   asset <TextAsset|Texture2D|Sprite> <asset path> <base64 of the text (UTF-8) or of a PNG/JPG>
//   asset Material <asset path> <base64 of the JSON {"shader":"<shader name>","color":{"r":..,"g":..,"b":..,"a":..}}>
//   asset Mesh <asset path> <base64 of the JSON {"vertices":[{"x":..,"y":..,"z":..},...],"triangles":[...]}>
//   asset Scene <scene path, e.g. Assets/Scenes/Garden.unity>
// A scene entry gives no asset: while the bundle is loaded (not unloaded), SceneManager can load a scene of that name
// or path; the scene is loaded empty (its contents are not modelled).
// Loading is immediate; the async requests are AsyncOperations that are already done.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public partial class AssetBundle : Object
    {
        public const string ManifestHeader = "UnityStandInAssetBundle";

        private readonly List<(string path, string type, byte[] data)> _entries = new List<(string, string, byte[])>();
        private readonly Dictionary<string, Object> _instances = new Dictionary<string, Object>();
        private bool _unloaded;
        private static readonly List<AssetBundle> s_Loaded = new List<AssetBundle>();

        static AssetBundle() { EngineHost.ResetHooks += () => s_Loaded.Clear(); }

        [Serializable]
        private class Data { public string shader; public Color color; public Vector3[] vertices; public int[] triangles; }

        internal byte[] Bytes { get; private set; }

        private AssetBundle() { }

        private static AssetBundle Parse(byte[] bytes)
        {
            var b = new AssetBundle { Bytes = bytes ?? new byte[0] };
            // Each parse is registered as a loaded bundle, even for bytes that are already loaded.
            // Unity refuses a second bundle with the same content while the first stays loaded,
            // and returns null.
            s_Loaded.Add(b);
            string text;
            try { text = Encoding.UTF8.GetString(b.Bytes); } catch (Exception) { text = ""; }
            var lines = text.Replace("\r\n", "\n").Split('\n');
            if (lines.Length > 0 && lines[0].Trim() == ManifestHeader)
            {
                for (int i = 1; i < lines.Length; i++)
                {
                    string line = lines[i].Trim();
                    if (line.StartsWith("asset "))
                    {
                        var parts = line.Split(new[] { ' ' }, 4, StringSplitOptions.RemoveEmptyEntries);
                        if (parts.Length < 3) continue;
                        byte[] data;
                        try { data = parts.Length > 3 ? Convert.FromBase64String(parts[3]) : new byte[0]; }
                        catch (FormatException) { continue; }
                        b._entries.Add((parts[2], parts[1], data));
                    }
                }
            }
            return b;
        }

        public static AssetBundle LoadFromMemory(byte[] binary) => LoadFromMemory(binary, 0u);
        /// <summary>
        /// crc is ignored here. Unity checks a nonzero crc against the bundle and returns null on a
        /// mismatch.
        /// </summary>
        public static AssetBundle LoadFromMemory(byte[] binary, uint crc) => binary == null ? null : Parse(binary);

        public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary) => new AssetBundleCreateRequest(LoadFromMemory(binary));
        public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary, uint crc) => LoadFromMemoryAsync(binary);

        public static AssetBundle LoadFromFile(string path) => File.Exists(path) ? Parse(File.ReadAllBytes(path)) : null;
        public static AssetBundle LoadFromFile(string path, uint crc) => LoadFromFile(path);

        public string[] GetAllAssetNames()
        {
            var names = new string[_entries.Count];
            for (int i = 0; i < names.Length; i++) names[i] = _entries[i].path.ToLowerInvariant();
            return names;
        }

        /// <summary>Whether a loaded bundle holds a scene entry of that name or path.</summary>
        internal static bool HoldsScene(string name)
        {
            foreach (var b in s_Loaded)
                for (int i = 0; i < b._entries.Count; i++) if (b._entries[i].type == "Scene" && b.Matches(i, name)) return true;
            return false;
        }

        public bool Contains(string name)
        {
            for (int i = 0; i < _entries.Count; i++) if (Matches(i, name)) return true;
            return false;
        }

        /// <summary>The asset object of an entry (made once), or null when its type is not one the stand-in makes.</summary>
        private Object Instance(int i)
        {
            var (path, type, data) = _entries[i];
            if (_instances.TryGetValue(path, out Object o) && o != null) return o;
            o = null;
            switch (type)
            {
                case "TextAsset":
                    o = new TextAsset(Encoding.UTF8.GetString(data));
                    break;
                case "Texture2D":
                case "Texture":
                    {
                        var t = new Texture2D(2, 2);
                        if (t.LoadImage(data)) o = t;
                        break;
                    }
                case "Sprite":
                    {
                        var t = new Texture2D(2, 2);
                        if (t.LoadImage(data))
                        {
                            t.name = Path.GetFileNameWithoutExtension(path);
                            o = Sprite.Create(t, new Rect(0, 0, t.width, t.height), new Vector2(0.5f, 0.5f), 100f);
                        }
                        break;
                    }
                case "Material":
                    {
                        var d = JsonUtility.FromJson<Data>(Encoding.UTF8.GetString(data));
                        o = new Material(Shader.Find(d.shader)) { color = d.color };
                        break;
                    }
                case "Mesh":
                    {
                        var d = JsonUtility.FromJson<Data>(Encoding.UTF8.GetString(data));
                        o = new Mesh { vertices = d.vertices, triangles = d.triangles };
                        break;
                    }
            }
            if (o != null) { o.name = Path.GetFileNameWithoutExtension(path); _instances[path] = o; }
            return o;
        }

        private static bool Fits(Object o, Type type) => o != null && (type == null || type.IsAssignableFrom(o.GetType()));

        public Object LoadAsset(string name) => LoadAsset(name, typeof(Object));

        public Object LoadAsset(string name, Type type)
        {
            if (_unloaded) return null;
            for (int i = 0; i < _entries.Count; i++)
            {
                if (!Matches(i, name)) continue;
                Object o = Instance(i);
                if (Fits(o, type)) return o;
            }
            return null;
        }

        private bool Matches(int i, string name)
        {
            if (name == null) return false;
            string p = _entries[i].path;
            return string.Equals(p, name, StringComparison.OrdinalIgnoreCase)
                || string.Equals(Path.GetFileNameWithoutExtension(p), name, StringComparison.OrdinalIgnoreCase)
                || string.Equals(Path.GetFileName(p), name, StringComparison.OrdinalIgnoreCase);
        }

        public T LoadAsset<T>(string name) where T : Object => LoadAsset(name, typeof(T)) as T;

        public Object[] LoadAllAssets() => LoadAllAssets(typeof(Object));

        public Object[] LoadAllAssets(Type type)
        {
            var list = new List<Object>();
            if (_unloaded) return list.ToArray();
            for (int i = 0; i < _entries.Count; i++)
            {
                Object o = Instance(i);
                if (Fits(o, type)) list.Add(o);
            }
            return list.ToArray();
        }

        public T[] LoadAllAssets<T>() where T : Object
        {
            var all = LoadAllAssets(typeof(T));
            var r = new T[all.Length];
            for (int i = 0; i < r.Length; i++) r[i] = (T)all[i];
            return r;
        }

        public AssetBundleRequest LoadAssetAsync(string name) => LoadAssetAsync(name, typeof(Object));
        public AssetBundleRequest LoadAssetAsync(string name, Type type)
        {
            Object o = LoadAsset(name, type);
            return new AssetBundleRequest(o == null ? new Object[0] : new[] { o });
        }
        public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object => LoadAssetAsync(name, typeof(T));

        public AssetBundleRequest LoadAllAssetsAsync() => LoadAllAssetsAsync(typeof(Object));
        public AssetBundleRequest LoadAllAssetsAsync(Type type) => new AssetBundleRequest(LoadAllAssets(type));
        public AssetBundleRequest LoadAllAssetsAsync<T>() => LoadAllAssetsAsync(typeof(T));

        /// <summary>Frees the bundle; with unloadAllLoadedObjects the assets made from it are destroyed too.</summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (_unloaded) return;
            _unloaded = true;
            s_Loaded.Remove(this);
            if (unloadAllLoadedObjects)
                foreach (var o in _instances.Values) if (o != null) Object.Destroy(o);
            _instances.Clear();
        }
    }

    public partial class AssetBundleCreateRequest : AsyncOperation
    {
        internal AssetBundleCreateRequest(AssetBundle bundle) { assetBundle = bundle; }
        public AssetBundle assetBundle { get; }
        protected internal override bool IsDoneNow() => true;
    }

    public partial class AssetBundleRequest : AsyncOperation
    {
        private readonly Object[] _assets;
        internal AssetBundleRequest(Object[] assets) { _assets = assets ?? new Object[0]; }
        public Object asset => _assets.Length > 0 ? _assets[0] : null;
        public Object[] allAssets => (Object[])_assets.Clone();
        protected internal override bool IsDoneNow() => true;
    }
}
