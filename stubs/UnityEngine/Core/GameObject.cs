// Stand-in for Unity: GameObject for real - components (Add/Get by class or interface, in children, in parent),
// SetActive with activeSelf/activeInHierarchy and OnEnable/OnDisable, tags and layers, Find by name or path,
// FindWithTag, SendMessage/BroadcastMessage/SendMessageUpwards, scene membership. Tags need not be declared.
// AddComponent leaves serialized fields as Unity's serializer does (null strings/lists/arrays/[Serializable] classes
// become empty ones) before Awake.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public sealed partial class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal bool m_IsPrefabAsset;   // made by Resources / EngineHost.NewPrefab: no lifecycle, not found, not in a scene
        internal int m_SceneHandle;
        string m_Tag = "Untagged";
        string m_GoName = "";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, (Type[])null) { }

        public GameObject(string name, params Type[] components)
        {
            m_GoName = name ?? "";
            m_IsPrefabAsset = Lifecycle.CreatingPrefab;
            bool rect = false;
            if (components != null) foreach (var t in components) if (t == typeof(RectTransform)) rect = true;
            Transform tr = rect ? new RectTransform() : new Transform();
            tr.m_GameObject = this;
            m_Components.Add(tr);
            if (!m_IsPrefabAsset) Lifecycle.RegisterGameObject(this);
            if (components != null)
                foreach (var t in components)
                    if (t != typeof(Transform) && t != typeof(RectTransform)) AddComponent(t);
        }

        internal override string GetNameInternal() => m_GoName;
        internal override void SetNameInternal(string value) { m_GoName = value ?? ""; }

        public GameObject gameObject => this;
        public Transform transform => (Transform)m_Components[0];

        /// <summary>
        /// Any int is kept here; Unity accepts only layers 0 to 31 and logs an error for any other
        /// value.
        /// </summary>
        public int layer { get; set; }
        public bool isStatic { get; set; }

        public string tag
        {
            get => m_Tag;
            set => m_Tag = string.IsNullOrEmpty(value) ? "Untagged" : value;
        }

        public bool CompareTag(string tag) => m_Tag == tag;

        public Scene scene => SceneManager.SceneFromHandle(transform.root.gameObject.m_SceneHandle);

        public bool activeSelf => m_ActiveSelf;

        public bool activeInHierarchy
        {
            get
            {
                if (IsDestroyed || m_IsPrefabAsset) return false;
                for (Transform t = transform; t != null; t = t.m_Parent)
                    if (!t.m_GameObject.m_ActiveSelf) return false;
                return true;
            }
        }

        [Obsolete] public bool active { get => activeInHierarchy; set => SetActive(value); }

        public void SetActive(bool value)
        {
            // A destroyed GameObject is silently ignored in this stub, whereas Unity throws a
            // MissingReferenceException when SetActive is called on a destroyed object.
            if (IsDestroyed || m_ActiveSelf == value) return;
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            bool now = activeInHierarchy;
            if (was != now)
            {
                if (now) Lifecycle.ActivateHierarchy(this);
                else Lifecycle.DeactivateHierarchy(this);
            }
        }

        // ---- components ----
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType) => Lifecycle.AddComponent(this, componentType);

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type)
        {
            foreach (var c in m_Components)
                if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public Component GetComponent(string type)
        {
            foreach (var c in m_Components)
                if (c.GetType().Name == type || c.GetType().FullName == type) return c;
            return null;
        }

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            GetComponents(list);
            return list.ToArray();
        }

        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            foreach (var c in m_Components)
                if (c is T t) results.Add(t);
        }

        public Component[] GetComponents(Type type)
        {
            var list = new List<Component>();
            foreach (var c in m_Components) if (type.IsInstanceOfType(c)) list.Add(c);
            return list.ToArray();
        }

        public void GetComponents(Type type, List<Component> results)
        {
            results.Clear();
            foreach (var c in m_Components) if (type.IsInstanceOfType(c)) results.Add(c);
        }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        public Component GetComponentInChildren(Type type) => GetComponentInChildren(type, false);

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return null;
            return FindInChildren(this, type, includeInactive);
        }

        static Component FindInChildren(GameObject go, Type type, bool includeInactive)
        {
            if (!includeInactive && !go.m_ActiveSelf) return null;
            var c = go.GetComponent(type);
            if (c != null) return c;
            foreach (var child in go.transform.m_Children)
            {
                c = FindInChildren(child.m_GameObject, type, includeInactive);
                if (c != null) return c;
            }
            return null;
        }

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            GetComponentsInChildren(includeInactive, list);
            return list.ToArray();
        }

        public void GetComponentsInChildren<T>(List<T> results) => GetComponentsInChildren(false, results);

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            var all = new List<Component>();
            CollectInChildren(this, typeof(T), includeInactive, all);
            foreach (var c in all) results.Add((T)(object)c);
        }

        public Component[] GetComponentsInChildren(Type type) => GetComponentsInChildren(type, false);

        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            var all = new List<Component>();
            CollectInChildren(this, type, includeInactive, all);
            return all.ToArray();
        }

        static void CollectInChildren(GameObject go, Type type, bool includeInactive, List<Component> results)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            foreach (var c in go.m_Components) if (type.IsInstanceOfType(c)) results.Add(c);
            foreach (var child in go.transform.m_Children.ToArray())
                CollectInChildren(child.m_GameObject, type, includeInactive, results);
        }

        public T GetComponentInParent<T>() => (T)(object)GetComponentInParent(typeof(T), false);
        public T GetComponentInParent<T>(bool includeInactive) => (T)(object)GetComponentInParent(typeof(T), includeInactive);
        public Component GetComponentInParent(Type type) => GetComponentInParent(type, false);

        public Component GetComponentInParent(Type type, bool includeInactive)
        {
            for (Transform t = transform; t != null; t = t.m_Parent)
            {
                if (!includeInactive && !t.m_GameObject.activeInHierarchy) continue;
                var c = t.m_GameObject.GetComponent(type);
                if (c != null) return c;
            }
            return null;
        }

        public T[] GetComponentsInParent<T>() => GetComponentsInParent<T>(false);

        public T[] GetComponentsInParent<T>(bool includeInactive)
        {
            var list = new List<T>();
            GetComponentsInParent(includeInactive, list);
            return list.ToArray();
        }

        public void GetComponentsInParent<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            for (Transform t = transform; t != null; t = t.m_Parent)
            {
                if (!includeInactive && !t.m_GameObject.activeInHierarchy) continue;
                foreach (var c in t.m_GameObject.m_Components) if (c is T x) results.Add(x);
            }
        }

        public Component[] GetComponentsInParent(Type type, bool includeInactive = false)
        {
            var list = new List<Component>();
            for (Transform t = transform; t != null; t = t.m_Parent)
            {
                if (!includeInactive && !t.m_GameObject.activeInHierarchy) continue;
                foreach (var c in t.m_GameObject.m_Components) if (type.IsInstanceOfType(c)) list.Add(c);
            }
            return list.ToArray();
        }

        // ---- finding ----
        public static GameObject Find(string name)
        {
            if (name == null) return null;
            if (name.IndexOf('/') >= 0)
            {
                bool rooted = name.StartsWith("/");
                string path = name.TrimStart('/');
                int slash = path.IndexOf('/');
                string first = slash < 0 ? path : path.Substring(0, slash);
                string rest = slash < 0 ? null : path.Substring(slash + 1);
                foreach (var go in Lifecycle.AllGameObjects())
                {
                    if (!go.activeInHierarchy || go.name != first) continue;
                    if (rooted && go.transform.m_Parent != null) continue;
                    if (rest == null) return go;
                    var t = go.transform.Find(rest);
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            foreach (var go in Lifecycle.AllGameObjects())
                if (go.activeInHierarchy && go.name == name) return go;
            return null;
        }

        public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);

        /// <summary>
        /// A tag that no active object carries gives null here; Unity throws a UnityException when
        /// the tag is not defined in the Tag Manager.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (var go in Lifecycle.AllGameObjects())
                if (go.activeInHierarchy && go.m_Tag == tag) return go;
            return null;
        }

        // ---- messages ----
        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!activeInHierarchy) return;
            bool found = Messages.SendToGameObject(this, methodName, value);
            if (!found && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public void BroadcastMessage(string methodName) => BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void BroadcastMessage(string methodName, object parameter) => BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver);
        public void BroadcastMessage(string methodName, SendMessageOptions options) => BroadcastMessage(methodName, null, options);

        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
        {
            if (!activeInHierarchy) return;
            bool found = Broadcast(this, methodName, parameter);
            if (!found && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }

        static bool Broadcast(GameObject go, string methodName, object parameter)
        {
            if (!go.activeInHierarchy) return false;
            bool found = Messages.SendToGameObject(go, methodName, parameter);
            foreach (var child in go.transform.m_Children.ToArray())
                found |= Broadcast(child.m_GameObject, methodName, parameter);
            return found;
        }

        public void SendMessageUpwards(string methodName) => SendMessageUpwards(methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessageUpwards(string methodName, object value) => SendMessageUpwards(methodName, value, SendMessageOptions.RequireReceiver);
        public void SendMessageUpwards(string methodName, SendMessageOptions options) => SendMessageUpwards(methodName, null, options);

        public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
        {
            if (!activeInHierarchy) return;
            bool found = false;
            for (Transform t = transform; t != null; t = t.m_Parent)
                found |= Messages.SendToGameObject(t.m_GameObject, methodName, value);
            if (!found && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessageUpwards " + methodName + " has no receiver!");
        }

        /// <summary>Engine areas send OnTriggerEnter/Stay/Exit etc. through this (all MonoBehaviours, enabled or not).</summary>
        internal void SendMessageInternal(string name, object arg)
        {
            if (IsDestroyed) return;
            Messages.SendToGameObject(this, name, arg);
        }

        /// <summary>Sends a parameterless message to every MonoBehaviour of the GameObject.</summary>
        internal static void SendToAll(GameObject go, string message)
        {
            if (ReferenceEquals(go, null) || !go.activeInHierarchy) return;
            Messages.SendToGameObject(go, message, null);
        }
    }
}
