using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Executes and communicates <see cref="Request{T}"/>s.
/// </summary>
public class RequestExecutor : Pulp.DefaultableBehaviour<RequestExecutor>
{
    #region Private fields

    /// <summary>
    /// Queue for pending requests.
    /// </summary>
    /// <remarks>
    /// Requests are executed in order in which they are provided, except when registered as ´´´forceExecuteImmediate´´´.
    /// </remarks>
    private Queue<BaseRequest> pendingRequests = new Queue<BaseRequest>();

    /// <summary>
    /// <c>true</c> if the requests are currently excecuted.
    /// </summary>
    private bool isProcessing;

    /// <summary>
    /// ID of auto generated request.
    /// </summary>
    private int autoRequestId;

    /// <summary>
    /// Headers that will be added on each request.
    /// </summary>
    private Dictionary<string, string> injectedHeaders = new Dictionary<string, string>();

    #endregion

    #region Public fields

    /// <summary>
    /// Default timeout for the requests.
    /// </summary>
    /// <remarks>
    /// This will be taken the request's <see cref="BaseRequest.timeout"/> is equal to or lower than 0.
    /// </remarks>
    public float defaultTimeout = 15;

    [Space(10)]
    public string domainUrl;

    /// <summary>
    /// Set to <c>true</c> if requests can be executed in parallel.
    /// </summary>
    public bool parallelRequests;

    /// <summary>
    /// Denotes a callback associated with a request's beginning.
    /// </summary>
    public RequestEvent onRequestStart;

    /// <summary>
    /// Denotes a callback associated with a request's ending.
    /// </summary>
    public RequestEvent onRequestEnd;

    #endregion

    #region Public properties

    /// <summary>
    /// Gets the injected headers dictionary.
    /// Add or remove an item in this dictionary to change which header is injected on each request.
    /// </summary>
    public Dictionary<string, string> InjectedHeaders { get { return injectedHeaders; } }

    #endregion

    #region Public methods

    /// <summary>
    /// Executes a request.
    /// </summary>
    /// <param name="request">The request to be executed.</param>
    /// <remarks>
    /// This will call <see cref="ExecuteRequest(BaseRequest,bool)"/> with the second parameter set to <c>false</c>.
    /// </remarks>
    public void ExecuteRequest(BaseRequest request)
    {
        // Queued behind a running request unless parallelRequests is set.
        ExecuteRequest(request, false);
    }

    /// <summary>
    /// Executes a request.
    /// </summary>
    /// <param name="request">The request to be executed.</param>
    /// <param name="forceExecuteImmediate">
    /// If set to <c>true</c>, immediately executes request even
    /// if there are requests pending.
    /// </param>
    /// <example>
    /// Requests can be sent like this:
    /// <code>
    /// var request = new JsonRequest("/test", 0);
    /// GetComponent<RequestExecutor>().ExecuteRequest(request);
    /// </code>
    /// </example>
    public void ExecuteRequest(BaseRequest request, bool forceExecuteImmediate)
    {
        // Zero or negative means "use the executor default", so 0 in the example above yields 15
        // seconds.
        if (request.timeout <= 0)
        {
            // Cascade timeout from the RequestExecutor
            request.timeout = defaultTimeout;
        }

        // Finish listener is added later in OnRequestStart, so requests that never start keep no
        // finish hook.
        request.onStart.AddListener(OnRequestStart);

        // The domainUrl prefix is applied only once, so the same request can be executed again.
        if (string.IsNullOrEmpty(domainUrl) || request.url == null || !request.url.StartsWith(domainUrl))
        {
            request.url = domainUrl + request.url;
        }

        foreach (KeyValuePair<string, string> header in injectedHeaders)
        {
            // An existing header with the same key is replaced by the injected value.
            request.headers[header.Key] = header.Value;
        }

        // Add the request to the queue if processing.
        if (forceExecuteImmediate || parallelRequests || !isProcessing)
        {
            // A forced or parallel request starts its own coroutine that also drains the shared
            // queue.
            StartCoroutine(ExecuteRequestCo(request));
        }
        else
        {
            // Queued requests are executed by whichever running coroutine next drains the queue.
            pendingRequests.Enqueue(request);
        }
    }

    /// <summary>
    /// Runs the given request, then keeps draining the queue until it is empty.
    /// </summary>
    IEnumerator ExecuteRequestCo(BaseRequest request)
    {
        // Set before the first yield so calls made during the same frame are queued.
        this.isProcessing = true;

        yield return StartCoroutine(request.Execute());

        // Requests enqueued while this loop runs are picked up in order.
        while (pendingRequests.Count > 0)
        {
            request = pendingRequests.Dequeue();
            yield return StartCoroutine(request.Execute());
        }

        // Cleared only when the queue is empty; another concurrent coroutine may still be running.
        this.isProcessing = false;
    }

    /// <summary>
    /// Listener setup here happens after the request has started, so onRequestStart sees every
    /// started request.
    /// </summary>
    void OnRequestStart(BaseRequest request)
    {
        request.onFinish.AddListener(OnRequestEnd);
        onRequestStart.Invoke(request);
    }

    void OnRequestEnd(BaseRequest request)
    {
        // Removes both hooks so a reused request does not fire events twice.
        request.onStart.RemoveListener(OnRequestStart);
        request.onFinish.RemoveListener(OnRequestEnd);
        onRequestEnd.Invoke(request);
    }

    #endregion
}
