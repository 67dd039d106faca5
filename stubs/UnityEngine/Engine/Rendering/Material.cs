// Stand-in for Unity: Material keeps its shader and named properties (floats, ints, colours, textures) as
// data; Shader.Find returns one Shader object per name. No shader code exists and nothing is drawn (SetPass does
// nothing and returns true).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Shader : Object
    {
        private static readonly Dictionary<string, Shader> _byName = new Dictionary<string, Shader>();

        static Shader() { EngineHost.ResetHooks += () => _byName.Clear(); }

        /// <summary>Properties every stand-in shader declares; a material also has every property set on it.</summary>
        internal static readonly string[] DefaultProperties = { "_Color", "_MainTex" };

        /// <summary>The shader of that name; the stand-in knows every name (null or empty name gives null).</summary>
        public static Shader Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            if (!_byName.TryGetValue(name, out Shader s) || s == null)
            {
                s = new Shader();
                s.name = name;
                _byName[name] = s;
            }
            return s;
        }
    }

    public partial class Material : Object
    {
        private static string PropertyName(int id) => "#" + id;

        private readonly Dictionary<string, object> _props = new Dictionary<string, object>();

        public Shader shader { get; set; }
        public int renderQueue { get; set; } = 2000;
        public int passCount => 1;

        public Material(Shader shader)
        {
            this.shader = shader;
            if (shader != null) name = shader.name;
        }

        public Material(Material source)
        {
            if (source == null) throw new ArgumentNullException(nameof(source));
            shader = source.shader;
            name = source.name;
            renderQueue = source.renderQueue;
            foreach (var kv in source._props) _props[kv.Key] = kv.Value;
        }

        internal override Object InstantiateCopy() => new Material(this);

        public bool HasProperty(string name) => _props.ContainsKey(name) || Array.IndexOf(Shader.DefaultProperties, name) >= 0;
        public bool HasProperty(int nameID) => HasProperty(PropertyName(nameID));

        private T Get<T>(string name, T fallback) => _props.TryGetValue(name, out object v) && v is T t ? t : fallback;

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }

        public void SetFloat(string name, float value) => _props[name] = value;
        public float GetFloat(string name) => _props.TryGetValue(name, out object v) ? (v is int i ? i : v is float f ? f : 0f) : 0f;
        public void SetInt(string name, int value) => _props[name] = (float)value;
        public int GetInt(string name) => (int)GetFloat(name);
        public void SetColor(string name, Color value) => _props[name] = value;
        public Color GetColor(string name) => Get(name, name == "_Color" ? Color.white : new Color(0, 0, 0, 0));
        public void SetTexture(string name, Texture value) => _props[name] = value;
        public Texture GetTexture(string name) => Get<Texture>(name, null);

        public void SetFloat(int nameID, float value) => SetFloat(PropertyName(nameID), value);
        public float GetFloat(int nameID) => GetFloat(PropertyName(nameID));
        public void SetColor(int nameID, Color value) => SetColor(PropertyName(nameID), value);
        public Color GetColor(int nameID) => GetColor(PropertyName(nameID));
        public void SetTexture(int nameID, Texture value) => SetTexture(PropertyName(nameID), value);
        public Texture GetTexture(int nameID) => GetTexture(PropertyName(nameID));

        /// <summary>Nothing is drawn by the stand-in; the pass is always "ready".</summary>
        public bool SetPass(int pass) => true;
    }
}
