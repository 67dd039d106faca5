// Stand-in for Unity: message lookup as Unity does it - methods found by name on the concrete type and its bases,
// private ones too, cached per type; calls catch and log exceptions (Debug.LogException) like the engine does.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        sealed class TypeInfo
        {
            public readonly Dictionary<string, MethodInfo> Zero = new Dictionary<string, MethodInfo>();
            public readonly Dictionary<string, MethodInfo> One = new Dictionary<string, MethodInfo>();
        }

        static readonly Dictionary<Type, TypeInfo> s_Cache = new Dictionary<Type, TypeInfo>();

        static TypeInfo Get(Type type)
        {
            if (s_Cache.TryGetValue(type, out var info)) return info;
            info = new TypeInfo();
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour)
                 && t != typeof(Component) && t != typeof(ScriptableObject) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (var m in t.GetMethods(Flags))
                {
                    if (m.IsGenericMethodDefinition) continue;
                    var ps = m.GetParameters();
                    if (ps.Length == 0) { if (!info.Zero.ContainsKey(m.Name)) info.Zero[m.Name] = m; }
                    else if (ps.Length == 1 && !ps[0].ParameterType.IsByRef) { if (!info.One.ContainsKey(m.Name)) info.One[m.Name] = m; }
                }
            }
            s_Cache[type] = info;
            return info;
        }

        /// <summary>paramCount 0 or 1; -1 = either (zero preferred).</summary>
        internal static MethodInfo Find(Type type, string name, int paramCount)
        {
            var info = Get(type);
            MethodInfo m;
            if (paramCount != 1 && info.Zero.TryGetValue(name, out m)) return m;
            if (paramCount != 0 && info.One.TryGetValue(name, out m)) return m;
            return null;
        }

        static MethodInfo Pick(Type type, string name, object arg, bool hasArg)
        {
            var info = Get(type);
            info.One.TryGetValue(name, out var one);
            info.Zero.TryGetValue(name, out var zero);
            if (arg != null)
                return one != null && one.GetParameters()[0].ParameterType.IsInstanceOfType(arg) ? one : zero;
            return zero ?? one;
        }

        /// <summary>Calls a message on one MonoBehaviour. Returns the method's result (null when missing or failed).</summary>
        internal static object Call(object target, string name, object arg, bool hasArg)
        {
            var m = Pick(target.GetType(), name, arg, hasArg);
            if (m == null) return null;
            return Invoke(target, m, arg);
        }

        internal static bool Has(object target, string name) => Find(target.GetType(), name, 0) != null;

        internal static object Invoke(object target, MethodInfo m, object arg)
        {
            try
            {
                var ps = m.GetParameters();
                if (ps.Length == 0) return m.Invoke(target, null);
                object a = arg;
                if (a == null && ps[0].ParameterType.IsValueType) a = Activator.CreateInstance(ps[0].ParameterType);
                return m.Invoke(target, new[] { a });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }

        /// <summary>Sends a message to every MonoBehaviour of a GameObject (enabled or not). True if any had it.</summary>
        internal static bool SendToGameObject(GameObject go, string name, object arg)
        {
            bool found = false;
            bool hasArg = arg != null;
            foreach (var c in go.m_Components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.IsDestroyed) continue;
                var m = Pick(mb.GetType(), name, arg, hasArg);
                if (m == null) continue;
                found = true;
                Invoke(mb, m, arg);
            }
            return found;
        }
    }
}
