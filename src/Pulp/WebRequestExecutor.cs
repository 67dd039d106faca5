/*
 * Abstract base for components that send WebRequests. Subclasses implement Execute, and the shared
 * default instance is reached through DefaultableBehaviour. The three events let listeners act
 * before sending, after sending and on completion; raising them is left to each subclass.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Pulp
{
    public abstract class WebRequestExecutor : DefaultableBehaviour<WebRequestExecutor>
    {
        #region Executor

        public abstract void Execute(WebRequest request);

        #endregion

        #region Events

        [Header("Web Request Executor Events")]
        [SerializeField]
        [HideInInspector]
        public WebRequestEvent onPrepareRequest = new WebRequestEvent();
        [SerializeField]
        [HideInInspector]
        public WebRequestEvent onRequestSent = new WebRequestEvent();
        [SerializeField]
        [HideInInspector]
        public WebRequestEvent onRequestDone = new WebRequestEvent();
        #endregion
    }
}
