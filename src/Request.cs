using System.Collections;
using UnityEngine;

        /// <summary>
        /// Represents a HTTP request.
        /// </summary>
        public abstract class Request<T>
            : BaseRequest
            where T : RequestResponse
        {
            #region Callback definitions

            public enum ExecutionMode { Auto, UseStandardWWW, UseJsLib }

            /// <summary>
            /// Represents a subscriber of request progress report events.
            /// </summary>
            /// <param name="progress">Progress of the request in a [0; 1] range.</param>
            public delegate void ProgressCallback(float progress);

            /// <summary>
            /// Represents a subscriber of request's completettion events.
            /// </summary>
            /// <param name="response">The response.</param>
            public delegate void FinishCallback(T response);

            /// <summary>
            /// Represents a subscriber of request's error events.
            /// </summary>
            /// <param name="errorInfo">Error details.</param>
            public delegate void ErrorCallback(RequestErrorInfo errorInfo);

            #endregion

            #region Public fields

            /// <summary>
            /// Invoked on request completion.
            /// </summary>
            public FinishCallback finishCallback;

            /// <summary>
            /// Invoked on request error.
            /// </summary>
            public ErrorCallback errorCallback;

            /// <summary>
            /// Invoked on progress report.
            /// </summary>
            public ProgressCallback progressCallback;

            /// <summary>
            /// WWW request execution mode.
            /// </summary>
            public ExecutionMode executionMode;

            #endregion

            #region Private fields

            /// <summary>
            /// Request associated with <see cref="www"/>.
            /// </summary>
            protected WebGlSupportWWW www;

            /// <summary>
            /// <c>true</c> if the request has completed at least once.
            /// </summary>
            private bool isDone;

            /// <summary>
            /// Received response.
            /// </summary>
            private T response;

            /// <summary>
            /// Error information.
            /// </summary>
            private RequestErrorInfo error;

            #endregion

            #region Constructors

            /// <summary>
            /// Initializes a new instance of the <see cref="Request{T}"/> class.
            /// </summary>
            public Request(string url, float timeout) : base(url, timeout)
            {
            }

            #endregion

            #region Public properties

            /// <summary>
            /// Gets the progress 
            /// </summary>
            public float Progress { get { return www != null ? www.progress : 0; } }

            /// <summary>
            /// Gets the response.
            /// </summary>
            public T Response { get { return response; } }

            /// <summary>
            /// Gets the value determining wheter the request has completed.
            /// </summary>
            public bool IsDone { get { return isDone; } }

            /// <summary>
            /// Gets the reference to the error related with the request.
            /// </summary>
            public RequestErrorInfo Error { get { return error; } }

            #endregion

            #region Public methods

            /// <summary>
            /// Executes the request.
            /// </summary>
            /// <returns>Enumerator for execution.</returns>
            public override IEnumerator Execute()
            {
                // onStart fires before the WWW exists; listeners see the final url and headers but
                // no transfer state.
                onStart.Invoke(this);

                foreach (var kvp in headers)
                {
                    // Header names compare case-insensitively so "authorization" is masked as well
                    // as "Authorization".
                    bool isSensitive = string.Equals(kvp.Key, "Authorization", System.StringComparison.OrdinalIgnoreCase)
                                       || string.Equals(kvp.Key, "Cookie", System.StringComparison.OrdinalIgnoreCase);
                    Logging.Log(Logging.Default, kvp.Key + ": " + (isSensitive ? "***" : kvp.Value));
                }

                // Sending starts here; headers and fields changed after this line do not reach the
                // request.
                CreateWWW();

                // Actual execution
                float timer = 0;
                // Starts at 0 so a transfer already at 0 does not raise a progress callback.
                float lastProgress = 0;
                // Real time is used so the timeout keeps running when Time.timeScale is 0 or the
                // game is paused.
                float lastTime = Time.realtimeSinceStartup;

                do
                {
                    // Yielding first means at least one frame passes, even for a zero timeout.
                    yield return null;

                    // Update request's timer.
                    float time = Time.realtimeSinceStartup;
                    // Accumulated per frame; with timeout 15 and 60 fps the loop exits after about
                    // 900 frames.
                    timer += time - lastTime;
                    lastTime = time;

                    // Invoke the progress callback.
                    if (www.progress != lastProgress && progressCallback != null)
                    {
                        // Fires only on change, so a stalled transfer reports nothing until it
                        // moves or times out.
                        progressCallback.Invoke(www.progress);
                        lastProgress = www.progress;
                    }
                }
                while (!www.isDone && timer < timeout);

                // Check for completition  and determine the status.
                if (!www.isDone)
                {
                    // Password and token field values are masked in the timeout text.
                    string message = "Timeout: [url => '" + url + "'";
                    foreach (var kvp in fields)
                    {
                        bool isSecret = kvp.Key.IndexOf("password", System.StringComparison.OrdinalIgnoreCase) >= 0
                                        || kvp.Key.IndexOf("token", System.StringComparison.OrdinalIgnoreCase) >= 0;
                        message += " " + kvp.Key + " => " + (isSecret ? "***" : kvp.Value);
                    }
                    message += ']';

                    // -1 marks a timeout; no HTTP status exists because no reply arrived.
                    error = new RequestErrorInfo(this, -1, message);
                }
                else if (www.error != null)
                {
                    // Stays -1 when the STATUS header is absent, as with a network failure.
                    int status = -1;

                    if (www.responseHeaders.ContainsKey("STATUS"))
                    {
                        string statusMessage = www.responseHeaders["STATUS"];
                        // A line like "HTTP/1.1 404 Not Found" splits into at most three parts, so
                        // part 1 is "404".
                        string[] statusMessageParts = statusMessage.Split(new[] { ' ' }, 3);
                        // A STATUS value without a space or with a non-numeric code throws here
                        // and ends the coroutine before any callback.
                        status = System.Convert.ToInt32(statusMessageParts[1]);
                    }

                    error = new RequestErrorInfo(this, status, www.error);
                }

                // From now on, we're sure the request has completed at least once.
                isDone = true;

                // Finally, invoke the depending callback.
                if (this.error != null)
                {
                    // Create and send the error
                    if (errorCallback != null)
                    {
                        // On error, Response stays null and finishCallback is never invoked.
                        errorCallback.Invoke(this.error);
                    }
                }
                else
                {
                    // Create and send the response
                    response = CreateResponse();

                    if (finishCallback != null)
                    {
                        // Exactly one of finishCallback or errorCallback runs per execution.
                        finishCallback.Invoke(response);
                    }
                }

                // onFinish fires after the user callbacks, so executor listeners see the final
                // Response or Error.
                onFinish.Invoke(this);

                // Disposed after the callbacks, so they may still read the www; CreateResponse
                // must copy what it needs before this.
                www.Dispose();
            }

            /// <summary>
            /// Creates and sends the www object.
            /// </summary>
            protected virtual void CreateWWW()
            {
                // Auto falls through the switch and keeps false, so it behaves like
                // UseStandardWWW.
                bool webMode = false;

                switch (executionMode)
                {
                    case ExecutionMode.UseStandardWWW:
                        webMode = false;
                        break;
                    case ExecutionMode.UseJsLib:
                        webMode = true;
                        break;
                }

                // Send request.
                www = new WebGlSupportWWW(this, webMode);
            }

            /// <summary>
            /// Creates response based on the current state.
            /// </summary>
            /// <remarks>The WWW object is guaranteed to have completed when this method is called.</remarks>
            protected abstract T CreateResponse();

            #endregion
        }
