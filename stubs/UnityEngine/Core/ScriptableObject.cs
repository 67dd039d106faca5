// Stand-in for Unity: ScriptableObject for real - CreateInstance (by type, name or generic) runs Awake and OnEnable;
// Destroy runs OnDisable and OnDestroy. Serialized fields start as Unity's serializer leaves them (null strings,
// lists, arrays and [Serializable] classes made empty). No asset files (Resources.Load reads JSON into a new instance).
using System;

namespace UnityEngine
{
    public partial class ScriptableObject : Object
    {
        internal bool m_SoEnabled;

        public ScriptableObject() { }

        public static ScriptableObject CreateInstance(string className)
        {
            Type t = Lifecycle.FindTypeByName(className);
            if (t == null || !typeof(ScriptableObject).IsAssignableFrom(t))
            {
                Debug.LogError("Instance of " + className + " couldn't be created because there is no script with that name.");
                return null;
            }
            return CreateInstance(t);
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            var so = CreateUninitialized(type);
            Lifecycle.StartScriptableObject(so);
            return so;
        }

        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        /// <summary>Constructs the object and registers it without Awake/OnEnable (loaders fill fields first).</summary>
        internal static ScriptableObject CreateUninitialized(Type type)
        {
            if (type.IsAbstract) throw new ArgumentException("Cannot create an instance of abstract type " + type.Name);
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            Cloner.InitSerializedDefaults(so);
            Lifecycle.RegisterScriptableObject(so);
            return so;
        }

        [Obsolete] public void SetDirty() { }
    }
}
