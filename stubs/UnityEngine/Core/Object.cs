// Stand-in for Unity: UnityEngine.Object for real - instance ids, names, Unity's `== null` for destroyed objects,
// Destroy (end of frame, with a delay too) / DestroyImmediate, Instantiate (clones a whole hierarchy and re-points the
// references inside it at the clones), FindObject(s)OfType, DontDestroyOnLoad. No native side, no asset database.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Flags]
    public enum HideFlags
    {
        None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8,
        DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61
    }

    public partial class Object
    {
        static int s_NextInstanceId;
        internal int m_InstanceID;
        internal bool IsDestroyed;
        string m_Name = "";

        public HideFlags hideFlags { get; set; }

        public Object()
        {
            m_InstanceID = ++s_NextInstanceId;
        }

        internal void AssignNewInstanceId() { m_InstanceID = ++s_NextInstanceId; IsDestroyed = false; }

        public string name
        {
            get => GetNameInternal();
            set => SetNameInternal(value);
        }

        internal virtual string GetNameInternal() => m_Name;
        internal virtual void SetNameInternal(string value) { m_Name = value ?? ""; }

        public int GetInstanceID() => m_InstanceID;

        public override int GetHashCode() => m_InstanceID;

        public override bool Equals(object other)
        {
            Object o = other as Object;
            if (o == null && other != null && !(other is Object)) return false;
            return CompareBaseObjects(this, o);
        }

        public override string ToString()
        {
            if (IsDestroyed) return "null";
            return name + " (" + GetType().FullName + ")";
        }

        static bool IsAlive(Object o) => !ReferenceEquals(o, null) && !o.IsDestroyed;

        static bool CompareBaseObjects(Object x, Object y)
        {
            bool xNull = ReferenceEquals(x, null), yNull = ReferenceEquals(y, null);
            if (xNull && yNull) return true;
            if (yNull) return !IsAlive(x);
            if (xNull) return !IsAlive(y);
            return ReferenceEquals(x, y);
        }

        public static bool operator ==(Object x, Object y) => CompareBaseObjects(x, y);
        public static bool operator !=(Object x, Object y) => !CompareBaseObjects(x, y);
        public static implicit operator bool(Object exists) => IsAlive(exists);

        // ---- destruction ----
        public static void Destroy(Object obj) => Destroy(obj, 0f);

        public static void Destroy(Object obj, float t)
        {
            if (!IsAlive(obj)) return;
            Lifecycle.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj) => DestroyImmediate(obj, false);

        /// <summary>
        /// allowDestroyingAssets is ignored, so a prefab asset is destroyed here like any other
        /// object, whereas Unity refuses to destroy an asset unless this flag is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (!IsAlive(obj)) return;
            Lifecycle.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            if (!IsAlive(target)) return;
            GameObject go = target as GameObject;
            if (go == null && target is Component c) go = c.gameObject;
            if (go == null) return;
            if (go.transform.parent != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            SceneManagement.SceneManager.MoveToDontDestroyOnLoad(go);
        }

        // ---- instantiation ----
        public static Object Instantiate(Object original)
        {
            CheckNull(original);
            return Cloner.Instantiate(original, null, false, false, default, default);
        }

        public static Object Instantiate(Object original, Transform parent) => Instantiate(original, parent, false);

        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
        {
            CheckNull(original);
            return Cloner.Instantiate(original, parent, instantiateInWorldSpace, false, default, default);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            CheckNull(original);
            return Cloner.Instantiate(original, null, true, true, position, rotation);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
        {
            CheckNull(original);
            return Cloner.Instantiate(original, parent, true, true, position, rotation);
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Instantiate((Object)original, parent, false);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Instantiate((Object)original, parent, worldPositionStays);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Instantiate((Object)original, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Instantiate((Object)original, position, rotation, parent);

        static void CheckNull(Object original)
        {
            if (!IsAlive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
        }

        /// <summary>Copy used by Instantiate for objects that are neither GameObjects, components nor
        /// ScriptableObjects (meshes, materials, textures...). Areas may override it in their own partial file.</summary>
        internal virtual Object InstantiateCopy()
        {
            // The base copy is shallow, so arrays and other reference fields stay shared with the
            // original, while an asset instantiated in Unity gets data of its own.
            var copy = (Object)MemberwiseClone();
            copy.AssignNewInstanceId();
            return copy;
        }

        // ---- finding ----
        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

        public static Object FindObjectOfType(Type type)
        {
            var all = Lifecycle.FindObjects(type, false, true);
            return all.Count > 0 ? all[0] : null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object => ToArray<T>(Lifecycle.FindObjects(typeof(T), false, false));
        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object => ToArray<T>(Lifecycle.FindObjects(typeof(T), includeInactive, false));
        public static Object[] FindObjectsOfType(Type type) => Lifecycle.FindObjects(type, false, false).ToArray();
        public static Object[] FindObjectsOfType(Type type, bool includeInactive) => Lifecycle.FindObjects(type, includeInactive, false).ToArray();

        static T[] ToArray<T>(List<Object> list) where T : Object
        {
            var r = new T[list.Count];
            for (int i = 0; i < r.Length; i++) r[i] = (T)list[i];
            return r;
        }
    }
}
