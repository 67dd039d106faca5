// Stand-in for Unity: the serialization rules (which fields Unity serializes) and Instantiate's copy. A clone gets
// the fields Unity serializes (public or [SerializeField], of serializable types; [Serializable] classes, arrays
// and lists copied deep; null strings/arrays/lists/classes become empty ones as after Unity's serializer); other
// fields keep the values the constructor gave. Fields of the stand-in's own types: values, strings, Objects, arrays,
// lists, UnityEvents and [Serializable] classes are copied; [NonSerialized] fields and other objects (caches) keep
// the constructor's values. References to objects inside the copied hierarchy point at their clones. UnityEvents
// keep their persistent listeners (re-targeted), not the ones added at run time with AddListener.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class SerializationRules
    {
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();
        static readonly Assembly s_StandIn = typeof(Object).Assembly;

        internal static bool IsStandInType(Type t) => t.Assembly == s_StandIn;

        internal static bool IsStopType(Type t) =>
            t == null || t == typeof(object) || t == typeof(ValueType) || t == typeof(Object) || t == typeof(Component)
            || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject)
            || t == typeof(Transform) || t == typeof(RectTransform);

        /// <summary>The fields Unity would serialize, base class fields first.</summary>
        internal static FieldInfo[] SerializedFields(Type type)
        {
            if (s_Fields.TryGetValue(type, out var r)) return r;
            var chain = new List<Type>();
            for (Type t = type; !IsStopType(t); t = t.BaseType) chain.Insert(0, t);
            var list = new List<FieldInfo>();
            foreach (var t in chain)
                foreach (var f in t.GetFields(Declared))
                    if (IsSerializedField(f)) list.Add(f);
            r = list.ToArray();
            s_Fields[type] = r;
            return r;
        }

        internal static bool IsSerializedField(FieldInfo f)
        {
            if (f.IsStatic || f.IsLiteral || f.IsInitOnly || f.IsNotSerialized) return false;
            // [SerializeReference] is not looked at here. Unity serializes such fields by
            // reference, including fields typed as an interface or abstract class. Here they
            // follow the plain rules, so a field of an interface or abstract type is skipped.
            if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) return false;
            return IsSerializableType(f.FieldType);
        }

        internal static bool IsPlain(Type t) => t.IsPrimitive || t == typeof(string) || t.IsEnum;

        internal static bool IsListType(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        internal static Type ElementType(Type t) => t.IsArray ? t.GetElementType() : IsListType(t) ? t.GetGenericArguments()[0] : null;

        internal static bool IsSerializableType(Type t)
        {
            if (t.IsPointer || t == typeof(IntPtr) || t == typeof(UIntPtr)) return false;
            if (IsPlain(t)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray || IsListType(t))
            {
                if (t.IsArray && t.GetArrayRank() != 1) return false;
                var e = ElementType(t);
                return !e.IsArray && !IsListType(e) && IsSerializableType(e);
            }
            return IsSerializableStruct(t);
        }

        /// <summary>A class or struct serialized inline (Unity's [Serializable] types and its own value types).</summary>
        internal static bool IsSerializableStruct(Type t)
        {
            if (t.IsInterface || t.IsAbstract || t.IsGenericTypeDefinition || typeof(Delegate).IsAssignableFrom(t)) return false;
            if (IsStandInType(t))
                return t.IsValueType || typeof(UnityEventBase).IsAssignableFrom(t) || t.IsDefined(typeof(SerializableAttribute), false)
                    || t.Name == "AnimationCurve" || t.Name == "Gradient" || t.Name == "RectOffset";
            if (t.Namespace != null && t.Namespace.StartsWith("System")) return false;
            if (t.Assembly == typeof(object).Assembly) return false;
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        /// <summary>Fields of a stand-in value type written by JsonUtility: its public fields, else all its fields.</summary>
        internal static FieldInfo[] StandInStructFields(Type t)
        {
            if (s_Fields.TryGetValue(t, out var r)) return r;
            var pub = t.GetFields(BindingFlags.Instance | BindingFlags.Public);
            r = pub.Length > 0 ? pub : t.GetFields(BindingFlags.Instance | BindingFlags.NonPublic);
            s_Fields[t] = r;
            return r;
        }
    }

    internal static class Cloner
    {
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        sealed class RefEq : IEqualityComparer<object>
        {
            public new bool Equals(object a, object b) => ReferenceEquals(a, b);
            public int GetHashCode(object o) => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(o);
        }

        internal static Object Instantiate(Object original, Transform parent, bool worldStays, bool hasPose, Vector3 pos, Quaternion rot)
        {
            var map = new Dictionary<object, object>(new RefEq());
            if (original is GameObject || original is Component)
            {
                var srcGo = original as GameObject ?? ((Component)original).gameObject;
                var srcT = srcGo.transform;
                Vector3 worldPos = srcT.position, worldScale = srcT.lossyScale;
                Quaternion worldRot = srcT.rotation;
                var root = CloneStructure(srcGo, map);
                root.name = srcGo.name + "(Clone)";
                CopyAllComponents(srcGo, map);
                var rt = root.transform;
                if (parent != null && !parent.IsDestroyed)
                {
                    rt.m_Parent = parent;
                    parent.m_Children.Add(rt);
                    Lifecycle.SetSceneRecursive(rt, parent.root.m_GameObject.m_SceneHandle);
                    if (parent.m_GameObject.m_IsPrefabAsset) Lifecycle.SetPrefabAssetRecursive(rt, true);
                }
                if (hasPose) { rt.position = pos; rt.rotation = rot; }
                else if (parent == null || worldStays)
                {
                    rt.rotation = worldRot;
                    rt.position = worldPos;
                    if (parent != null)
                    {
                        var ps = parent.lossyScale;
                        rt.localScale = new Vector3(Div(worldScale.x, ps.x), Div(worldScale.y, ps.y), Div(worldScale.z, ps.z));
                    }
                }
                if (parent != null && !parent.IsDestroyed) GameObject.SendToAll(parent.m_GameObject, "OnTransformChildrenChanged");
                if (root.activeInHierarchy) Lifecycle.ActivateHierarchy(root);
                return (Object)map[original];
            }
            if (original is ScriptableObject so)
            {
                var clone = ScriptableObject.CreateUninitialized(so.GetType());
                map[so] = clone;
                CopyObject(so, clone, so.GetType(), map);
                clone.name = so.name + "(Clone)";
                Lifecycle.StartScriptableObject(clone);
                return clone;
            }
            var copy = original.InstantiateCopy();
            copy.name = original.name + "(Clone)";
            return copy;
        }

        static float Div(float a, float b) => Mathf.Abs(b) < 1e-20f ? a : a / b;

        static GameObject CloneStructure(GameObject src, Dictionary<object, object> map)
        {
            var st = src.transform;
            var g = st is RectTransform ? new GameObject(src.name, typeof(RectTransform)) : new GameObject(src.name);
            g.m_ActiveSelf = src.m_ActiveSelf;
            g.tag = src.tag;
            g.layer = src.layer;
            g.isStatic = src.isStatic;
            g.hideFlags = src.hideFlags;
            var t = g.transform;
            map[src] = g;
            map[st] = t;
            t.m_LocalPosition = st.m_LocalPosition;
            t.m_LocalRotation = st.m_LocalRotation;
            t.m_LocalScale = st.m_LocalScale;
            if (st is RectTransform srt && t is RectTransform drt)
            {
                drt.m_AnchorMin = srt.m_AnchorMin;
                drt.m_AnchorMax = srt.m_AnchorMax;
                drt.m_AnchoredPosition = srt.m_AnchoredPosition;
                drt.m_SizeDelta = srt.m_SizeDelta;
                drt.m_Pivot = srt.m_Pivot;
            }
            for (int i = 1; i < src.m_Components.Count; i++)
            {
                var c = src.m_Components[i];
                if (c.IsDestroyed) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.m_GameObject = g;
                g.m_Components.Add(nc);
                map[c] = nc;
                if (c is Behaviour b) ((Behaviour)nc).m_Enabled = b.m_Enabled;
                if (nc is MonoBehaviour mb) Lifecycle.RegisterBehaviour(mb);
            }
            foreach (var ch in st.m_Children)
            {
                if (ch.m_GameObject.IsDestroyed) continue;
                var cg = CloneStructure(ch.m_GameObject, map);
                cg.transform.m_Parent = t;
                t.m_Children.Add(cg.transform);
            }
            return g;
        }

        static void CopyAllComponents(GameObject src, Dictionary<object, object> map)
        {
            for (int i = 1; i < src.m_Components.Count; i++)
            {
                var c = src.m_Components[i];
                if (map.TryGetValue(c, out var nc)) CopyObject(c, nc, c.GetType(), map);
            }
            foreach (var ch in src.transform.m_Children) if (map.ContainsKey(ch)) CopyAllComponents(ch.m_GameObject, map);
        }

        /// <summary>Copies a component's or ScriptableObject's fields from src to dst.</summary>
        static void CopyObject(object src, object dst, Type type, Dictionary<object, object> map)
        {
            if (src is ISerializationCallbackReceiver before) SafeCall(before.OnBeforeSerialize);
            var chain = new List<Type>();
            for (Type t = type; !SerializationRules.IsStopType(t); t = t.BaseType) chain.Insert(0, t);
            foreach (var t in chain)
            {
                bool standIn = SerializationRules.IsStandInType(t);
                foreach (var f in t.GetFields(Declared))
                {
                    if (f.IsStatic || f.IsLiteral) continue;
                    if (standIn) CopyStandInField(f, src, dst, map);
                    else if (SerializationRules.IsSerializedField(f)) f.SetValue(dst, CopyValue(f.GetValue(src), f.FieldType, map, 0));
                }
            }
            if (dst is ISerializationCallbackReceiver after) SafeCall(after.OnAfterDeserialize);
        }

        static void SafeCall(Action a)
        {
            try { a(); } catch (Exception e) { Debug.LogException(e); }
        }

        internal static Object Remap(Object o, Dictionary<object, object> map)
        {
            if (ReferenceEquals(o, null)) return null;
            return map != null && map.TryGetValue(o, out var r) ? (Object)r : o;
        }

        /// <summary>A field of a stand-in type: values, strings, Objects (re-pointed), arrays and lists (copied),
        /// UnityEvents (persistent part) and [Serializable] classes (deep) are copied; other objects (caches,
        /// delegates...) keep what the clone's constructor gave, as non-serialized state does in Unity.</summary>
        static void CopyStandInField(FieldInfo f, object src, object dst, Dictionary<object, object> map)
        {
            if (f.IsNotSerialized) return;
            var ft = f.FieldType;
            var v = f.GetValue(src);
            if (ft.IsValueType || ft == typeof(string)) { f.SetValue(dst, v); return; }
            if (typeof(Delegate).IsAssignableFrom(ft)) return;
            if (v == null)
            {
                if (typeof(Object).IsAssignableFrom(ft) || ft.IsArray || SerializationRules.IsListType(ft)) f.SetValue(dst, null);
                return;
            }
            if (v is Object || v is UnityEventBase || v is Array || SerializationRules.IsListType(v.GetType()))
            {
                f.SetValue(dst, CopyStandIn(v, map));
                return;
            }
            if (v.GetType().IsDefined(typeof(SerializableAttribute), false) && !(v is Delegate))
            {
                var copy = SafeNew(v.GetType());
                if (copy == null) return;
                for (Type t = v.GetType(); t != null && t != typeof(object); t = t.BaseType)
                    foreach (var g in t.GetFields(Declared))
                        if (!g.IsStatic && !g.IsLiteral) CopyStandInField(g, v, copy, map);
                f.SetValue(dst, copy);
            }
        }

        /// <summary>Copy of a value held by a stand-in type: containers copied, Objects re-pointed, the rest shared.</summary>
        internal static object CopyStandIn(object v, Dictionary<object, object> map)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return Remap(o, map);
                case UnityEventBase e: return e.CloneForInstantiate(map);
                case Array a:
                    var na = (Array)a.Clone();
                    if (!a.GetType().GetElementType().IsValueType)
                        for (int i = 0; i < na.Length; i++) if (na.GetValue(i) is Object eo) na.SetValue(Remap(eo, map), i);
                    return na;
            }
            var type = v.GetType();
            if (SerializationRules.IsListType(type))
            {
                var src = (IList)v;
                var nl = (IList)Activator.CreateInstance(type);
                foreach (var x in src) nl.Add(x is Object xo ? Remap(xo, map) : x);
                return nl;
            }
            return v;
        }

        /// <summary>Copy of a serialized value as Unity's serializer would give it.</summary>
        internal static object CopyValue(object v, Type type, Dictionary<object, object> map, int depth)
        {
            if (type == typeof(string)) return v ?? "";
            if (SerializationRules.IsPlain(type)) return v;
            if (typeof(Object).IsAssignableFrom(type)) return Remap((Object)v, map);
            if (typeof(UnityEventBase).IsAssignableFrom(type)) return v is UnityEventBase ue ? ue.CloneForInstantiate(map) : SafeNew(type);
            if (type.IsArray)
            {
                var et = type.GetElementType();
                var src = (Array)v;
                int n = src?.Length ?? 0;
                var na = Array.CreateInstance(et, n);
                for (int i = 0; i < n; i++) na.SetValue(CopyValue(src.GetValue(i), et, map, depth + 1), i);
                return na;
            }
            if (SerializationRules.IsListType(type))
            {
                var et = type.GetGenericArguments()[0];
                var nl = (IList)Activator.CreateInstance(type);
                if (v is IList src) foreach (var x in src) nl.Add(CopyValue(x, et, map, depth + 1));
                return nl;
            }
            if (SerializationRules.IsStandInType(type))
            {
                if (type.IsValueType) return v;
                var copy = SafeNew(type);
                if (copy == null || v == null) return copy ?? v;
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                    foreach (var f in t.GetFields(Declared))
                        if (!f.IsStatic && !f.IsLiteral) CopyStandInField(f, v, copy, map);
                return copy;
            }
            if (depth > 10) return null;
            var obj = SafeNew(type);
            if (obj == null) return v;
            if (v != null)
            {
                if (v is ISerializationCallbackReceiver b) SafeCall(b.OnBeforeSerialize);
                foreach (var f in SerializationRules.SerializedFields(type))
                    f.SetValue(obj, CopyValue(f.GetValue(v), f.FieldType, map, depth + 1));
            }
            else
            {
                foreach (var f in SerializationRules.SerializedFields(type))
                {
                    var cur = f.GetValue(obj);
                    if (cur == null && !typeof(Object).IsAssignableFrom(f.FieldType) && depth < 10)
                        f.SetValue(obj, CopyValue(null, f.FieldType, map, depth + 1));
                }
            }
            if (obj is ISerializationCallbackReceiver a) SafeCall(a.OnAfterDeserialize);
            return obj;
        }

        /// <summary>What Unity's serializer does to a new component or ScriptableObject: null strings, arrays, lists,
        /// UnityEvents and [Serializable] class fields (also nested ones) become empty values.</summary>
        internal static void InitSerializedDefaults(object obj, int depth = 0)
        {
            if (obj == null || depth > 10) return;
            foreach (var f in SerializationRules.SerializedFields(obj.GetType()))
            {
                var ft = f.FieldType;
                if (typeof(Object).IsAssignableFrom(ft) || (ft.IsValueType && !SerializationRules.IsSerializableStruct(ft))) continue;
                var v = f.GetValue(obj);
                if (v == null) f.SetValue(obj, CopyValue(null, ft, null, depth + 1));
                else if (ft.IsValueType)
                {
                    if (SerializationRules.IsStandInType(ft)) continue;
                    InitSerializedDefaults(v, depth + 1);
                    f.SetValue(obj, v);
                }
                else if (!SerializationRules.IsStandInType(ft) && SerializationRules.IsSerializableStruct(ft)) InitSerializedDefaults(v, depth + 1);
            }
        }

        internal static object SafeNew(Type type)
        {
            try { return Activator.CreateInstance(type, true); }
            catch (MissingMethodException)
            {
                if (type.IsValueType) return Activator.CreateInstance(type);
                if (type.IsAbstract || type.IsInterface) return null;
                return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
            }
        }
    }
}
