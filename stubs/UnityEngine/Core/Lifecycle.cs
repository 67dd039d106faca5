// Stand-in for Unity: the engine's object registry and player loop (internal). Awake/OnEnable when a component
// becomes active, Start before the first Update, FixedUpdate (one step per frame), Update, Invoke, coroutines,
// LateUpdate, end of frame, then the destruction of objects passed to Destroy. Exceptions thrown by messages are
// logged (Debug.LogException) and the loop goes on, as in Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static partial class Lifecycle
    {
        static readonly List<GameObject> s_GameObjects = new List<GameObject>();
        static readonly List<ScriptableObject> s_ScriptableObjects = new List<ScriptableObject>();
        static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        static readonly List<KeyValuePair<Object, float>> s_PendingDestroy = new List<KeyValuePair<Object, float>>();
        static readonly HashSet<Object> s_Destroying = new HashSet<Object>();
        static readonly Dictionary<string, Type> s_TypeByName = new Dictionary<string, Type>();

        internal static bool CreatingPrefab;
        internal static bool InFrame;

        // ---- registry ----
        internal static void RegisterGameObject(GameObject go)
        {
            go.m_SceneHandle = SceneManager.HandleForNewObject();
            s_GameObjects.Add(go);
        }

        internal static void RegisterScriptableObject(ScriptableObject so) => s_ScriptableObjects.Add(so);
        internal static void RegisterBehaviour(MonoBehaviour mb) => s_Behaviours.Add(mb);

        internal static GameObject[] AllGameObjects()
        {
            var list = new List<GameObject>(s_GameObjects.Count);
            foreach (var go in s_GameObjects) if (!go.IsDestroyed && !go.m_IsPrefabAsset) list.Add(go);
            return list.ToArray();
        }

        /// <summary>
        /// For a search on Object this collects components and ScriptableObjects but no
        /// GameObjects, whereas Unity's search for Object also returns GameObjects.
        /// </summary>
        internal static List<Object> FindObjects(Type type, bool includeInactive, bool firstOnly)
        {
            var result = new List<Object>();
            if (type == typeof(GameObject))
            {
                foreach (var go in AllGameObjects())
                    if (includeInactive || go.activeInHierarchy) { result.Add(go); if (firstOnly) return result; }
                return result;
            }
            if (typeof(Component).IsAssignableFrom(type) || type.IsInterface || type == typeof(Object))
            {
                foreach (var go in AllGameObjects())
                {
                    if (!includeInactive && !go.activeInHierarchy) continue;
                    foreach (var c in go.m_Components)
                        if (type.IsInstanceOfType(c) && !c.IsDestroyed) { result.Add(c); if (firstOnly) return result; }
                }
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type) || type.IsInterface || type == typeof(Object))
                foreach (var so in s_ScriptableObjects)
                    if (!so.IsDestroyed && type.IsInstanceOfType(so)) { result.Add(so); if (firstOnly) return result; }
            return result;
        }

        internal static Type FindTypeByName(string name)
        {
            if (s_TypeByName.TryGetValue(name, out var t)) return t;
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types; }
                foreach (var x in types)
                    if (x != null && (x.Name == name || x.FullName == name)) { t = x; break; }
                if (t != null) break;
            }
            s_TypeByName[name] = t;
            return t;
        }

        internal static void SetSceneRecursive(Transform t, int handle)
        {
            t.m_GameObject.m_SceneHandle = handle;
            foreach (var c in t.m_Children) SetSceneRecursive(c, handle);
        }

        internal static void SetPrefabAssetRecursive(Transform t, bool asset)
        {
            var go = t.m_GameObject;
            if (go.m_IsPrefabAsset != asset)
            {
                go.m_IsPrefabAsset = asset;
                if (!asset && !s_GameObjects.Contains(go)) s_GameObjects.Add(go);
            }
            foreach (var c in t.m_Children) SetPrefabAssetRecursive(c, asset);
        }

        internal static void SendRecursive(Transform t, string message)
        {
            GameObject.SendToAll(t.m_GameObject, message);
            foreach (var c in t.m_Children.ToArray()) SendRecursive(c, message);
        }

        // ---- components ----
        internal static Component AddComponent(GameObject go, Type type)
        {
            if (go.IsDestroyed) throw new MissingReferenceException("The object of type 'GameObject' has been destroyed but you are still trying to access it.");
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type.IsInterface)
            {
                Debug.LogError("AddComponent asking for invalid type " + (type == null ? "null" : type.Name));
                return null;
            }
            if (type == typeof(Transform)) return null;
            if (type == typeof(RectTransform))
            {
                if (go.transform is RectTransform existing) return existing;
                return ReplaceTransform(go);
            }
            for (Type t = type; t != null && t != typeof(Component); t = t.BaseType)
            {
                if (t.IsDefined(typeof(DisallowMultipleComponent), false))
                {
                    if (go.GetComponent(t) != null)
                    {
                        Debug.LogError("Can't add component '" + type.Name + "' to " + go.name + " because such a component is already added to the game object!");
                        return null;
                    }
                    break;
                }
            }
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var r in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (r != null && go.GetComponent(r) == null) AddComponent(go, r);

            var c = (Component)Activator.CreateInstance(type, true);
            Cloner.InitSerializedDefaults(c);
            c.m_GameObject = go;
            go.m_Components.Add(c);
            if (c is MonoBehaviour mb)
            {
                s_Behaviours.Add(mb);
                if (go.activeInHierarchy) AwakeAndEnable(mb);
            }
            return c;
        }

        static RectTransform ReplaceTransform(GameObject go)
        {
            var old = go.transform;
            var rt = new RectTransform();
            rt.m_GameObject = go;
            rt.m_LocalRotation = old.m_LocalRotation;
            rt.m_LocalScale = old.m_LocalScale;
            rt.m_Parent = old.m_Parent;
            if (old.m_Parent != null)
            {
                int i = old.m_Parent.m_Children.IndexOf(old);
                old.m_Parent.m_Children[i] = rt;
            }
            foreach (var ch in old.m_Children) { ch.m_Parent = rt; rt.m_Children.Add(ch); }
            old.m_Children.Clear();
            go.m_Components[0] = rt;
            rt.SetLocalPosition(old.m_LocalPosition);
            old.IsDestroyed = true;
            return rt;
        }

        // ---- activation ----
        static void AwakeAndEnable(MonoBehaviour mb)
        {
            var go = mb.m_GameObject;
            if (!mb.m_Awoken)
            {
                mb.m_Awoken = true;
                Messages.Call(mb, "Awake", null, false);
            }
            if (mb.m_Enabled && !mb.m_EnableCalled && !mb.IsDestroyed && go.activeInHierarchy && mb.m_GameObject == go)
            {
                mb.m_EnableCalled = true;
                Messages.Call(mb, "OnEnable", null, false);
            }
        }

        internal static void EnableBehaviour(MonoBehaviour mb) => AwakeAndEnable(mb);

        internal static void DisableBehaviour(MonoBehaviour mb)
        {
            if (!mb.m_EnableCalled) return;
            mb.m_EnableCalled = false;
            Messages.Call(mb, "OnDisable", null, false);
        }

        internal static void ActivateHierarchy(GameObject go)
        {
            if (go.IsDestroyed || !go.activeInHierarchy) return;
            foreach (var c in go.m_Components.ToArray())
            {
                if (!go.activeInHierarchy) return;
                if (c is MonoBehaviour mb && !mb.IsDestroyed && mb.m_GameObject == go) AwakeAndEnable(mb);
            }
            foreach (var child in go.transform.m_Children.ToArray())
                if (child.m_Parent == go.transform && child.m_GameObject.m_ActiveSelf) ActivateHierarchy(child.m_GameObject);
        }

        internal static void DeactivateHierarchy(GameObject go)
        {
            if (go.IsDestroyed) return;
            foreach (var c in go.m_Components.ToArray())
                if (c is MonoBehaviour mb && !mb.IsDestroyed) DisableBehaviour(mb);
            Coroutines.StopAllOn(go);
            foreach (var child in go.transform.m_Children.ToArray())
                if (child.m_GameObject.m_ActiveSelf) DeactivateHierarchy(child.m_GameObject);
        }

        internal static void StartScriptableObject(ScriptableObject so)
        {
            Messages.Call(so, "Awake", null, false);
            if (so.IsDestroyed) return;
            so.m_SoEnabled = true;
            Messages.Call(so, "OnEnable", null, false);
        }

        // ---- destruction ----
        internal static void ScheduleDestroy(Object obj, float t)
        {
            foreach (var p in s_PendingDestroy) if (ReferenceEquals(p.Key, obj) && t <= 0f) return;
            s_PendingDestroy.Add(new KeyValuePair<Object, float>(obj, t <= 0f ? float.NegativeInfinity : Time.time + t));
        }

        internal static void ProcessPendingDestroys()
        {
            for (int guard = 0; guard < 1000; guard++)
            {
                var due = s_PendingDestroy.FindAll(p => p.Value <= Time.time || p.Key.IsDestroyed);
                if (due.Count == 0) break;
                s_PendingDestroy.RemoveAll(p => p.Value <= Time.time || p.Key.IsDestroyed);
                foreach (var p in due) if (!p.Key.IsDestroyed) DestroyNow(p.Key);
            }
            Compact();
        }

        static void Compact()
        {
            s_GameObjects.RemoveAll(g => g.IsDestroyed);
            s_Behaviours.RemoveAll(b => b.IsDestroyed);
            s_ScriptableObjects.RemoveAll(s => s.IsDestroyed);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.IsDestroyed || s_Destroying.Contains(obj)) return;
            switch (obj)
            {
                case GameObject go: DestroyGameObject(go); break;
                case Transform t:
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    break;
                case Component c: DestroyComponent(c); break;
                case ScriptableObject so:
                    s_Destroying.Add(so);
                    try
                    {
                        if (so.m_SoEnabled) { so.m_SoEnabled = false; Messages.Call(so, "OnDisable", null, false); }
                        Messages.Call(so, "OnDestroy", null, false);
                        so.IsDestroyed = true;
                    }
                    finally { s_Destroying.Remove(so); }
                    break;
                default:
                    obj.IsDestroyed = true;
                    break;
            }
        }

        static void Collect(GameObject go, List<GameObject> list)
        {
            list.Add(go);
            foreach (var c in go.transform.m_Children) Collect(c.m_GameObject, list);
        }

        static void DestroyGameObject(GameObject go)
        {
            var all = new List<GameObject>();
            Collect(go, all);
            foreach (var g in all) s_Destroying.Add(g);
            try
            {
                if (go.activeInHierarchy) DeactivateHierarchy(go);
                foreach (var g in all)
                    foreach (var c in g.m_Components.ToArray())
                        if (c is MonoBehaviour mb && mb.m_Awoken && !mb.m_DestroyCalled && !mb.IsDestroyed)
                        {
                            mb.m_DestroyCalled = true;
                            Messages.Call(mb, "OnDestroy", null, false);
                        }
                var parent = go.transform.m_Parent;
                if (parent != null) parent.m_Children.Remove(go.transform);
                foreach (var g in all)
                {
                    foreach (var c in g.m_Components)
                    {
                        c.IsDestroyed = true;
                        if (c is MonoBehaviour mb) { Coroutines.StopAll(mb); Invoker.Cancel(mb, null); }
                    }
                    g.IsDestroyed = true;
                }
                if (parent != null && !parent.IsDestroyed) GameObject.SendToAll(parent.m_GameObject, "OnTransformChildrenChanged");
            }
            finally { foreach (var g in all) s_Destroying.Remove(g); }
        }

        static void DestroyComponent(Component c)
        {
            s_Destroying.Add(c);
            try
            {
                if (c is MonoBehaviour mb)
                {
                    DisableBehaviour(mb);
                    if (mb.m_Awoken && !mb.m_DestroyCalled)
                    {
                        mb.m_DestroyCalled = true;
                        Messages.Call(mb, "OnDestroy", null, false);
                    }
                    Coroutines.StopAll(mb);
                    Invoker.Cancel(mb, null);
                }
                c.m_GameObject?.m_Components.Remove(c);
                c.IsDestroyed = true;
            }
            finally { s_Destroying.Remove(c); }
        }

        /// <summary>Destroys every object (OnDisable/OnDestroy are sent) and empties the registries.</summary>
        internal static void DestroyAll()
        {
            foreach (var go in s_GameObjects.ToArray())
                if (!go.IsDestroyed && go.transform.m_Parent == null) DestroyGameObject(go);
            foreach (var go in s_GameObjects.ToArray())
                if (!go.IsDestroyed) DestroyGameObject(go);
            foreach (var so in s_ScriptableObjects.ToArray()) if (!so.IsDestroyed) DestroyNow(so);
            foreach (var go in s_GameObjects) { go.IsDestroyed = true; foreach (var c in go.m_Components) c.IsDestroyed = true; }
            foreach (var so in s_ScriptableObjects) so.IsDestroyed = true;
            s_GameObjects.Clear();
            s_Behaviours.Clear();
            s_ScriptableObjects.Clear();
            s_PendingDestroy.Clear();
            s_Destroying.Clear();
            InFrame = false;
            CreatingPrefab = false;
        }

        // ---- the player loop ----
        internal static void Raise(Action a)
        {
            if (a == null) return;
            foreach (Action h in a.GetInvocationList())
            {
                try { h(); } catch (Exception e) { Debug.LogException(e); }
            }
        }

        static void RunStarts()
        {
            for (int guard = 0; guard < 100; guard++)
            {
                bool any = false;
                foreach (var mb in s_Behaviours.ToArray())
                {
                    if (mb.m_Started || mb.IsDestroyed || !mb.m_EnableCalled || !mb.isActiveAndEnabled) continue;
                    mb.m_Started = true;
                    any = true;
                    var r = Messages.Call(mb, "Start", null, false);
                    if (r is IEnumerator e && !mb.IsDestroyed && mb.m_GameObject.activeInHierarchy) mb.StartCoroutine(e);
                }
                if (!any) break;
            }
        }

        static void RunMessage(string name)
        {
            foreach (var mb in s_Behaviours.ToArray())
            {
                if (!mb.m_Started || mb.IsDestroyed || !mb.m_EnableCalled || !mb.isActiveAndEnabled) continue;
                var m = Messages.Find(mb.GetType(), name, 0);
                if (m != null) Messages.Invoke(mb, m, null);
            }
        }

        internal static void RunFrame()
        {
            InFrame = true;
            try
            {
                Time.AdvanceFrame();
                Input.BeginFrame();
                ProcessPendingDestroys();   // Destroy called between frames: done before this frame runs
                SceneManager.ProcessPending();
                RunStarts();
                if (Time.timeScale > 0f)
                {
                    Time.BeginFixedStep();
                    RunMessage("FixedUpdate");
                    EngineHost.RaiseAfterFixedUpdate();
                    Coroutines.RunAfterFixedUpdate();
                    Time.EndFixedStep();
                }
                EngineHost.RaiseBeforeUpdate();
                RunMessage("Update");
                Invoker.Run();
                Coroutines.PollOperations();
                Coroutines.RunAfterUpdate();
                RunMessage("LateUpdate");
                Coroutines.RunEndOfFrame();
                ProcessPendingDestroys();
                Input.EndFrame();
            }
            finally { InFrame = false; }
        }

        /// <summary>Sends a message to every active MonoBehaviour (OnApplicationQuit, OnApplicationPause...).</summary>
        internal static void SendToAllBehaviours(string name, object arg)
        {
            foreach (var mb in s_Behaviours.ToArray())
                if (!mb.IsDestroyed && mb.m_GameObject.activeInHierarchy) Messages.Call(mb, name, arg, arg != null);
        }
    }
}
