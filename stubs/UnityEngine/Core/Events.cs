// Stand-in for Unity: UnityEngine.Events for real - UnityAction 0-4, UnityEvent 0-4 with run-time listeners
// (AddListener/RemoveListener/RemoveAllListeners) and persistent listeners (what a scene or prefab file holds; the
// host adds them with EngineHost.AddPersistentListener). Persistent listeners run first, skip destroyed targets and
// the Off state, and are the only ones Instantiate copies (re-targeted at the clones). No inspector/editor parts.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
    public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

    /// <summary>
    /// ShouldRun lets EditorAndRuntime and RuntimeOnly calls run alike, as Unity does in play mode;
    /// Unity's edit-mode rule, where only EditorAndRuntime calls fire, has no counterpart here.
    /// </summary>
    public enum UnityEventCallState { Off = 0, EditorAndRuntime = 1, RuntimeOnly = 2 }

    [Serializable]
    public abstract partial class UnityEventBase
    {
        internal sealed class PersistentCall
        {
            public Delegate Call;
            public object[] FixedArgs;   // null: the event's own arguments are passed
            public UnityEventCallState State = UnityEventCallState.RuntimeOnly;

            public bool ShouldRun
            {
                get
                {
                    if (State == UnityEventCallState.Off || Call == null) return false;
                    return !(Call.Target is Object o) || o != null;
                }
            }
        }

        internal readonly List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        internal readonly List<Delegate> m_RuntimeCalls = new List<Delegate>();

        protected UnityEventBase() { }

        public int GetPersistentEventCount() => m_PersistentCalls.Count;

        public void SetPersistentListenerState(int index, UnityEventCallState state)
        {
            if (index >= 0 && index < m_PersistentCalls.Count) m_PersistentCalls[index].State = state;
        }

        public void RemoveAllListeners() => m_RuntimeCalls.Clear();

        internal void AddRuntime(Delegate d)
        {
            if (d != null) m_RuntimeCalls.Add(d);
        }

        internal void RemoveRuntime(Delegate d)
        {
            if (d == null) return;
            m_RuntimeCalls.RemoveAll(x => x.Target == d.Target && x.Method == d.Method);
        }

        internal void AddPersistent(Delegate d, object[] fixedArgs)
        {
            if (d != null) m_PersistentCalls.Add(new PersistentCall { Call = d, FixedArgs = fixedArgs });
        }

        /// <summary>Runs the persistent calls that take fixed arguments; returns the others for typed invocation.</summary>
        internal List<Delegate> CallsToRun()
        {
            var list = new List<Delegate>(m_PersistentCalls.Count + m_RuntimeCalls.Count);
            foreach (var p in m_PersistentCalls.ToArray())
            {
                if (!p.ShouldRun) continue;
                if (p.FixedArgs != null) list.Add(new UnityAction(() => DynamicCall(p.Call, p.FixedArgs)));
                else list.Add(p.Call);
            }
            list.AddRange(m_RuntimeCalls);
            return list;
        }

        static void DynamicCall(Delegate d, object[] args)
        {
            try { d.DynamicInvoke(args); }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        /// <summary>Copy made by Instantiate: persistent listeners only, re-targeted through the clone map.</summary>
        internal UnityEventBase CloneForInstantiate(Dictionary<object, object> map)
        {
            var e = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            e.m_PersistentCalls.Clear();
            e.m_RuntimeCalls.Clear();
            foreach (var p in m_PersistentCalls)
            {
                var d = p.Call;
                if (d.Target is Object o && map != null && map.TryGetValue(o, out var nt))
                    d = Delegate.CreateDelegate(d.GetType(), nt, d.Method);
                object[] args = null;
                if (p.FixedArgs != null)
                {
                    args = (object[])p.FixedArgs.Clone();
                    for (int i = 0; i < args.Length; i++)
                        if (args[i] is Object ao && map != null && map.TryGetValue(ao, out var na)) args[i] = na;
                }
                e.m_PersistentCalls.Add(new PersistentCall { Call = d, FixedArgs = args, State = p.State });
            }
            return e;
        }

        public override string ToString() => base.ToString() + " " + GetType().FullName;
    }

    [Serializable]
    public partial class UnityEvent : UnityEventBase
    {
        public UnityEvent() { }
        public void AddListener(UnityAction call) => AddRuntime(call);
        public void RemoveListener(UnityAction call) => RemoveRuntime(call);

        public void Invoke()
        {
            foreach (var d in CallsToRun()) ((UnityAction)d)();
        }
    }

    [Serializable]
    public partial class UnityEvent<T0> : UnityEventBase
    {
        public UnityEvent() { }
        public void AddListener(UnityAction<T0> call) => AddRuntime(call);
        public void RemoveListener(UnityAction<T0> call) => RemoveRuntime(call);

        public void Invoke(T0 arg0)
        {
            foreach (var d in CallsToRun())
                if (d is UnityAction<T0> a) a(arg0); else ((UnityAction)d)();
        }
    }

    [Serializable]
    public partial class UnityEvent<T0, T1> : UnityEventBase
    {
        public UnityEvent() { }
        public void AddListener(UnityAction<T0, T1> call) => AddRuntime(call);
        public void RemoveListener(UnityAction<T0, T1> call) => RemoveRuntime(call);

        public void Invoke(T0 arg0, T1 arg1)
        {
            foreach (var d in CallsToRun())
                if (d is UnityAction<T0, T1> a) a(arg0, arg1); else ((UnityAction)d)();
        }
    }

    [Serializable]
    public partial class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public UnityEvent() { }
        public void AddListener(UnityAction<T0, T1, T2> call) => AddRuntime(call);
        public void RemoveListener(UnityAction<T0, T1, T2> call) => RemoveRuntime(call);

        public void Invoke(T0 arg0, T1 arg1, T2 arg2)
        {
            foreach (var d in CallsToRun())
                if (d is UnityAction<T0, T1, T2> a) a(arg0, arg1, arg2); else ((UnityAction)d)();
        }
    }

    [Serializable]
    public partial class UnityEvent<T0, T1, T2, T3> : UnityEventBase
    {
        public UnityEvent() { }
        public void AddListener(UnityAction<T0, T1, T2, T3> call) => AddRuntime(call);
        public void RemoveListener(UnityAction<T0, T1, T2, T3> call) => RemoveRuntime(call);

        public void Invoke(T0 arg0, T1 arg1, T2 arg2, T3 arg3)
        {
            foreach (var d in CallsToRun())
                if (d is UnityAction<T0, T1, T2, T3> a) a(arg0, arg1, arg2, arg3); else ((UnityAction)d)();
        }
    }
}
