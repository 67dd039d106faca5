// Stand-in for Unity: coroutines and Invoke for real, driven by the player loop (EngineHost.RunFrame). A yield of null
// (or any unknown object), WaitForSeconds (scaled time), AsyncOperation (isDone) or an already finished Coroutine
// resumes in a later frame after Update; WaitForFixedUpdate after the FixedUpdate step; WaitForEndOfFrame after
// LateUpdate (same frame when yielded during it); an IEnumerator (CustomYieldInstruction, WaitUntil, WaitWhile,
// WaitForSecondsRealtime, WWW...) runs as a nested coroutine; a Coroutine is waited for until it ends.
// Coroutines stop when their MonoBehaviour is destroyed or its GameObject is deactivated (not when only disabled).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class YieldInstruction { }

    public sealed partial class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed partial class WaitForEndOfFrame : YieldInstruction { }

    public sealed partial class WaitForFixedUpdate : YieldInstruction { }

    public abstract partial class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public partial class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float m_WaitUntil = -1f;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }

        public override bool keepWaiting
        {
            get
            {
                if (m_WaitUntil < 0f) m_WaitUntil = Time.realtimeSinceStartup + waitTime;
                bool wait = Time.realtimeSinceStartup < m_WaitUntil;
                if (!wait) m_WaitUntil = -1f;
                return wait;
            }
        }

        public override void Reset() { m_WaitUntil = -1f; }
    }

    public sealed partial class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting => !m_Predicate();
    }

    public sealed partial class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting => m_Predicate();
    }

    public sealed partial class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;
        internal string m_MethodName;
        internal Coroutine m_NestedParent;           // set when this runs an IEnumerator yielded by another coroutine
        internal Coroutine m_WaitingOn;              // child this one waits for
        internal readonly List<Coroutine> m_Waiters = new List<Coroutine>();
        internal bool m_Done;
        internal Coroutines.Wait m_Wait;
        internal float m_WaitUntilTime;
        internal AsyncOperation m_WaitOp;
        internal int m_YieldFrame;
        internal long m_YieldStamp;

        internal Coroutine() { }
    }

    public partial class AsyncOperation : YieldInstruction
    {
        bool m_IsDone;
        bool m_CompletedRaised;
        Action<AsyncOperation> m_Completed;

        public AsyncOperation() { }

        public bool isDone => m_IsDone || IsDoneNow();
        /// <summary>
        /// With allowSceneActivation false this stub reports 0.9 from the start, and isDone still
        /// becomes true when the operation finishes. Unity instead reports the real progress up to
        /// 0.9 and keeps isDone false until activation is allowed.
        /// </summary>
        public virtual float progress => isDone ? 1f : (allowSceneActivation ? m_Progress : 0.9f);
        internal float m_Progress;
        public bool allowSceneActivation { get; set; } = true;
        /// <summary>
        /// In this stub, priority is only stored and affects nothing, while Unity uses it to order
        /// queued asynchronous operations.
        /// </summary>
        public int priority { get; set; }

        public event Action<AsyncOperation> completed
        {
            add
            {
                if (isDone) { value?.Invoke(this); return; }
                m_Completed += value;
                Coroutines.WatchOperation(this);
            }
            remove { m_Completed -= value; }
        }

        protected internal virtual bool IsDoneNow() => false;

        internal void MarkDone()
        {
            m_IsDone = true;
            RaiseCompletedIfDone();
        }

        internal void RaiseCompletedIfDone()
        {
            if (m_CompletedRaised || !isDone) return;
            m_CompletedRaised = true;
            var c = m_Completed;
            m_Completed = null;
            c?.Invoke(this);
        }
    }

    /// <summary>The coroutine scheduler (internal).</summary>
    internal static class Coroutines
    {
        internal enum Wait { None, NextFrame, Seconds, FixedUpdate, EndOfFrame, Operation, Child }

        static readonly List<Coroutine> s_All = new List<Coroutine>();
        static readonly List<AsyncOperation> s_Watched = new List<AsyncOperation>();
        static long s_Stamp;

        internal static void Reset()
        {
            s_All.Clear();
            s_Watched.Clear();
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (owner.IsDestroyed || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { m_Owner = owner, m_Routine = routine, m_MethodName = methodName };
            s_All.Add(c);
            Step(c);
            return c;
        }

        static bool OwnerAlive(Coroutine c) => !c.m_Owner.IsDestroyed && c.m_Owner.gameObject != null && c.m_Owner.gameObject.activeInHierarchy;

        static void Step(Coroutine c)
        {
            if (c.m_Done) return;
            if (!OwnerAlive(c)) { Kill(c); return; }
            c.m_Wait = Wait.None;
            bool moved;
            try { moved = c.m_Routine.MoveNext(); }
            catch (Exception e)
            {
                Debug.LogException(e);
                Finish(c);
                return;
            }
            if (c.m_Done) return;   // stopped from inside
            if (!moved) { Finish(c); return; }
            HandleYield(c, c.m_Routine.Current);
        }

        static void HandleYield(Coroutine c, object y)
        {
            c.m_YieldFrame = Time.frameCount;
            c.m_YieldStamp = ++s_Stamp;
            switch (y)
            {
                case WaitForSeconds w:
                    c.m_Wait = Wait.Seconds;
                    c.m_WaitUntilTime = Time.time + w.m_Seconds;
                    break;
                case WaitForFixedUpdate _:
                    c.m_Wait = Wait.FixedUpdate;
                    break;
                case WaitForEndOfFrame _:
                    c.m_Wait = Wait.EndOfFrame;
                    break;
                case AsyncOperation op:
                    c.m_Wait = Wait.Operation;
                    c.m_WaitOp = op;
                    break;
                case Coroutine other:
                    if (other.m_Done) c.m_Wait = Wait.NextFrame;
                    else { c.m_Wait = Wait.Child; c.m_WaitingOn = other; other.m_Waiters.Add(c); }
                    break;
                case IEnumerator e:
                    var child = new Coroutine { m_Owner = c.m_Owner, m_Routine = e, m_NestedParent = c };
                    s_All.Add(child);
                    Step(child);
                    if (c.m_Done) return;
                    if (child.m_Done) c.m_Wait = Wait.NextFrame;
                    else { c.m_Wait = Wait.Child; c.m_WaitingOn = child; child.m_Waiters.Add(c); }
                    break;
                default:
                    c.m_Wait = Wait.NextFrame;
                    break;
            }
        }

        static void Finish(Coroutine c)
        {
            if (c.m_Done) return;
            c.m_Done = true;
            s_All.Remove(c);
            var waiters = c.m_Waiters.ToArray();
            c.m_Waiters.Clear();
            foreach (var w in waiters)
            {
                if (w.m_Done || w.m_WaitingOn != c) continue;
                w.m_WaitingOn = null;
                Step(w);
            }
        }

        /// <summary>Ends a coroutine without resuming anyone waiting on it (StopCoroutine, owner gone).</summary>
        static void Kill(Coroutine c)
        {
            if (c.m_Done) return;
            c.m_Done = true;
            s_All.Remove(c);
            if (c.m_WaitingOn != null && c.m_WaitingOn.m_NestedParent == c) Kill(c.m_WaitingOn);
            c.m_Waiters.Clear();
        }

        // ---- passes run by the player loop ----
        static void RunPass(Func<Coroutine, long, bool> ready)
        {
            long passStamp = ++s_Stamp;
            foreach (var c in s_All.ToArray())
            {
                if (c.m_Done) continue;
                if (!OwnerAlive(c)) { Kill(c); continue; }
                if (c.m_YieldStamp >= passStamp) continue;
                if (ready(c, passStamp)) Step(c);
            }
        }

        internal static void RunAfterUpdate()
        {
            int frame = Time.frameCount;
            RunPass((c, s) =>
            {
                if (c.m_YieldFrame >= frame) return false;
                switch (c.m_Wait)
                {
                    case Wait.NextFrame: return true;
                    case Wait.Seconds: return Time.time >= c.m_WaitUntilTime;
                    case Wait.Operation: return c.m_WaitOp == null || c.m_WaitOp.isDone;
                    default: return false;
                }
            });
        }

        internal static void RunAfterFixedUpdate() => RunPass((c, s) => c.m_Wait == Wait.FixedUpdate);
        internal static void RunEndOfFrame() => RunPass((c, s) => c.m_Wait == Wait.EndOfFrame);

        internal static void WatchOperation(AsyncOperation op)
        {
            if (!s_Watched.Contains(op)) s_Watched.Add(op);
        }

        internal static void PollOperations()
        {
            foreach (var op in s_Watched.ToArray())
            {
                if (!op.isDone) continue;
                s_Watched.Remove(op);
                try { op.RaiseCompletedIfDone(); } catch (Exception e) { Debug.LogException(e); }
            }
        }

        // ---- stopping ----
        internal static void Stop(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return;
            foreach (var c in s_All.ToArray())
                if (c.m_Owner == (object)owner && c.m_Routine == routine && c.m_NestedParent == null) Kill(c);
        }

        internal static void Stop(MonoBehaviour owner, Coroutine routine)
        {
            if (routine == null) return;
            if (routine.m_Owner == (object)owner) Kill(routine);
        }

        internal static void Stop(MonoBehaviour owner, string methodName)
        {
            foreach (var c in s_All.ToArray())
                if (c.m_Owner == (object)owner && c.m_MethodName == methodName) Kill(c);
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (var c in s_All.ToArray())
                if (c.m_Owner == (object)owner) Kill(c);
        }

        internal static void StopAllOn(GameObject go)
        {
            foreach (var c in s_All.ToArray())
                if (c.m_Owner.m_GameObject == (object)go) Kill(c);
        }
    }

    /// <summary>Invoke / InvokeRepeating timers (internal), checked each frame after Update.</summary>
    internal static class Invoker
    {
        sealed class Entry
        {
            public MonoBehaviour Owner;
            public string Method;
            public float Due;
            public float Repeat;
            public int Frame;
        }

        static readonly List<Entry> s_Entries = new List<Entry>();

        internal static void Reset() => s_Entries.Clear();

        internal static void Add(MonoBehaviour owner, string method, float time, float repeat)
        {
            if (Messages.Find(owner.GetType(), method, 0) == null)
            {
                Debug.LogError("Trying to Invoke method: " + owner.GetType().Name + "." + method + " couldn't be called.");
                return;
            }
            s_Entries.Add(new Entry { Owner = owner, Method = method, Due = Time.time + Mathf.Max(0f, time), Repeat = repeat, Frame = Time.frameCount });
        }

        internal static void Cancel(MonoBehaviour owner, string method) =>
            s_Entries.RemoveAll(e => e.Owner == (object)owner && (method == null || e.Method == method));

        internal static bool IsInvoking(MonoBehaviour owner, string method) =>
            s_Entries.Exists(e => e.Owner == (object)owner && (method == null || e.Method == method));

        internal static void Run()
        {
            int frame = Time.frameCount;
            foreach (var e in s_Entries.ToArray())
            {
                if (!s_Entries.Contains(e)) continue;
                if (e.Owner.IsDestroyed) { s_Entries.Remove(e); continue; }
                if (e.Frame >= frame || Time.time < e.Due) continue;
                if (e.Repeat > 0f) { e.Due += e.Repeat; e.Frame = frame; }
                else s_Entries.Remove(e);
                Messages.Call(e.Owner, e.Method, null, false);
            }
        }
    }
}
