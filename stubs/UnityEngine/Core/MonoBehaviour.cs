// Stand-in for Unity: MonoBehaviour for real - lifecycle messages found by name (see Lifecycle/Messages),
// coroutines (StartCoroutine/StopCoroutine, run by the player loop), Invoke/InvokeRepeating/CancelInvoke.
// No editor-only parts (runInEditMode does nothing).
using System;
using System.Collections;

namespace UnityEngine
{
    public partial class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken;
        internal bool m_EnableCalled;
        internal bool m_Started;
        internal bool m_DestroyCalled;

        public bool runInEditMode { get; set; }

        public static void print(object message) => Debug.Log(message);

        // ---- coroutines ----
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            return Coroutines.Start(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);

        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = Messages.Find(GetType(), methodName, value != null ? 1 : 0) ?? Messages.Find(GetType(), methodName, -1);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            var args = m.GetParameters().Length == 1 ? new[] { value } : null;
            var routine = (IEnumerator)m.Invoke(this, args);
            return Coroutines.Start(this, routine, methodName);
        }

        [Obsolete] public Coroutine StartCoroutine_Auto(IEnumerator routine) => StartCoroutine(routine);

        public void StopCoroutine(IEnumerator routine) => Coroutines.Stop(this, routine);
        public void StopCoroutine(Coroutine routine) => Coroutines.Stop(this, routine);
        public void StopCoroutine(string methodName) => Coroutines.Stop(this, methodName);
        public void StopAllCoroutines() => Coroutines.StopAll(this);

        // ---- invoke ----
        public void Invoke(string methodName, float time) => Invoker.Add(this, methodName, time, -1f);

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            // Any rate above 0, however small, passes this check, even though the message, like
            // Unity's, names 0.00001 as the bound; -1 also passes because Invoke passes it to
            // Invoker.Add for a call that does not repeat.
            if (repeatRate <= 0f && repeatRate != -1f) throw new UnityException("Invoke repeat rate has to be larger than 0.00001F");
            Invoker.Add(this, methodName, time, repeatRate);
        }

        public void CancelInvoke() => Invoker.Cancel(this, null);
        public void CancelInvoke(string methodName) => Invoker.Cancel(this, methodName);
        public bool IsInvoking() => Invoker.IsInvoking(this, null);
        public bool IsInvoking(string methodName) => Invoker.IsInvoking(this, methodName);

        /// <summary>Sends a parameterless message to every MonoBehaviour of the GameObject.</summary>
        internal static void SendToAll(GameObject go, string message) => GameObject.SendToAll(go, message);
    }

    public partial class UnityException : Exception
    {
        public UnityException() { }
        public UnityException(string message) : base(message) { }
        public UnityException(string message, Exception inner) : base(message, inner) { }
    }

    public partial class MissingReferenceException : Exception
    {
        public MissingReferenceException() { }
        public MissingReferenceException(string message) : base(message) { }
    }

    public partial class MissingComponentException : Exception
    {
        public MissingComponentException() { }
        public MissingComponentException(string message) : base(message) { }
    }

    public partial class UnassignedReferenceException : Exception
    {
        public UnassignedReferenceException() { }
        public UnassignedReferenceException(string message) : base(message) { }
    }
}
