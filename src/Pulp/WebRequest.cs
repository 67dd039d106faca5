/*
 * A serializable HTTP request model driven by a status machine. A request starts as New and is
 * locked to Executing. It is then finished by WriteResponse (Success) or SetError (Error), and
 * finally marked Done. Configuration setters only take effect while New. onExecute, onProgress and
 * onDone report each stage to listeners. The generic WebRequest<RESPONSE> adds a typed response
 * that is built lazily from the raw bytes once the request has succeeded.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;
using System.Text;

namespace Pulp
{
    /// <summary>
    /// UnityEvent carrying the request itself. It is used for the request's own stage events and
    /// the executor's events.
    /// </summary>
    [System.Serializable]
    public class WebRequestEvent : UnityEvent<WebRequest>
    {
    }

    [System.Serializable]
    public class WebRequest
    {
        #region Inspector fields

        [Header("URL")]
        [SerializeField]
        private string url;

        [Header("States")]
        [SerializeField]
        private WebRequest.Status status;

        #endregion

        #region Config

        [Header("Config")]
        [SerializeField]
        private HttpMethod method = HttpMethod.Post;
        [SerializeField]
        private Dictionary<string, string> headers = new Dictionary<string, string>();
        [SerializeField]
        private Dictionary<string, string> formFields = new Dictionary<string, string>();
        [SerializeField]
        private Dictionary<string, byte[]> binaryformFields = new Dictionary<string, byte[]>();

        #endregion

        #region Response

        [Header("Response")]
        [SerializeField]
        private long responseCode = -1;

        [SerializeField]
        private string error = string.Empty;

        /// <summary>
        /// Raw response body set by WriteResponse. It is private without SerializeField, so Unity
        /// does not serialize it.
        /// </summary>
        private byte[] data;

        #endregion

        #region Progress

        [SerializeField]
        private float progress;

        #endregion

        [SerializeField]
        private bool isDone;

        public string debugData = string.Empty;

        #region Events

        /// <summary>
        /// Hidden from the Inspector. Listeners are usually added in code, as WebRequestFactory
        /// does for onDone.
        /// </summary>
        [Header("Events")]
        [HideInInspector]
        public WebRequestEvent onExecute = new WebRequestEvent();

        [HideInInspector]
        public WebRequestEvent onProgress = new WebRequestEvent();

        [HideInInspector]
        public WebRequestEvent onDone = new WebRequestEvent();

        #endregion

        #region Public fields / properties

        public enum Status
        {
            /// <summary>
            /// Default status
            /// </summary>
            New,
            /// <summary>
            /// Set internally via Lock method
            /// </summary>
            Executing,
            /// <summary>
            /// Set internally via Success method
            /// </summary>
            Success,
            /// <summary>
            /// Set internally via Error method
            /// </summary>
            Error
        }

        #region Config

        /// <summary>
        /// After the request leaves New, assignments are silently ignored, unlike SetHeader, which
        /// logs an error.
        /// </summary>
        public HttpMethod Method
        {
            get { return method; }
            set
            {
                if (status == Status.New)
                {
                    method = value;
                }
            }
        }

        /// <summary>
        /// Same rule as Method: writes only take effect while the status is New.
        /// </summary>
        public string Url
        {
            get
            {
                return url;
            }
            set
            {
                if (status == Status.New)
                {
                    url = value;
                }
            }
        }

        #endregion

        #region Response

        public long ResponseCode
        {
            get { return responseCode; }
        }

        public string Error
        {
            get { return error; }
        }

        public bool IsSuccess
        {
            get { return status == Status.Success; }
        }

        public bool IsError
        {
            get { return status == Status.Error; }
        }

        public byte[] ResponseBytes
        {
            get
            {
                return data;
            }
        }

        public string ResponseString
        {
            get
            {
                // Decodes the body as UTF-8. A request with no data yields an empty string rather
                // than null.
                return data == null ? string.Empty : Encoding.UTF8.GetString(data);
            }
        }

        #endregion

        #endregion

        #region Editor Fields Manipulation
        /// <summary>
        /// Format string whose {0} names the item that was rejected.
        /// </summary>
        private const string lockError = "[WebRequest] Cannot set {0} with current status";

        /// <summary>
        /// Each entry goes through SetHeader, so keys already present are overwritten. Once locked,
        /// every entry logs its own error.
        /// </summary>
        public void SetHeaders(IDictionary<string, string> headers)
        {
            foreach (KeyValuePair<string, string> item in headers)
            {
                SetHeader(item.Key, item.Value);
            }
        }

        /// <summary>
        /// Assignment by indexer replaces an existing value for the same key instead of throwing.
        /// </summary>
        public void SetHeader(string key, string value)
        {
            if (status != Status.New)
            {
                Debug.LogErrorFormat(lockError, "Header");
                return;
            }

            this.headers[key] = value;
        }

        /// <summary>
        /// Returns the live dictionary, not a copy. Edits through it skip the New-status check.
        /// </summary>
        public IDictionary<string, string> GetHeaders()
        {
            return this.headers;
        }

        public void SetFormFields(IDictionary<string, string> fields)
        {
            foreach (KeyValuePair<string, string> item in fields)
            {
                SetFormField(item.Key, item.Value);
            }
        }

        /// <summary>
        /// Same overwrite and lock rules as SetHeader, for string form fields.
        /// </summary>
        public void SetFormField(string key, string value)
        {
            if (status != Status.New)
            {
                Debug.LogErrorFormat(lockError, "String Form field");
                return;
            }

            this.formFields[key] = value;
        }

        public IDictionary<string, string> GetFormFields()
        {
            return this.formFields;
        }

        public void SetBinaryFields(IDictionary<string, byte[]> fields)
        {
            foreach (KeyValuePair<string, byte[]> item in fields)
            {
                SetBinaryField(item.Key, item.Value);
            }
        }

        /// <summary>
        /// Same overwrite and lock rules as SetHeader, for binary form fields.
        /// </summary>
        public void SetBinaryField(string key, byte[] value)
        {
            if (status != Status.New)
            {
                Debug.LogErrorFormat(lockError, "Binary Form field");
                return;
            }

            this.binaryformFields[key] = value;
        }

        public IDictionary<string, byte[]> GetBinaryFields()
        {
            return this.binaryformFields;
        }

        #endregion



        #region Status Management

        /// <summary>
        /// Lock all modifications then set its status as Executing and send onExecute event.
        /// </summary>
        public void Lock()
        {
            // Assigns the field directly rather than through CurrentStatus, so no New check runs
            // here. Listeners on onExecute then see the Executing status.
            this.status = Status.Executing;
            onExecute.Invoke(this);
        }

        /// <summary>
        /// If the request is not Executing, this logs but still stores the code and data. The
        /// CurrentStatus setter then refuses the change, so IsSuccess stays false.
        /// </summary>
        public void WriteResponse(long responseCode, byte[] data)
        {
            if (status != Status.Executing)
            {
                Debug.LogError("[WebRequest] Cannot set success on non executing request");
            }

            this.responseCode = responseCode;
            this.data = data;
            this.CurrentStatus = WebRequest.Status.Success;
        }

        /// <summary>
        /// Mirror of WriteResponse for failures. The code and message are stored even when the
        /// status change is refused.
        /// </summary>
        public void SetError(long responseCode, string error)
        {
            if (status != Status.Executing)
            {
                Debug.LogError("[WebRequest] Cannot set error on non executing request");
            }

            this.responseCode = responseCode;
            this.error = error;
            this.CurrentStatus = WebRequest.Status.Error;
        }

        /// <summary>
        /// Must follow WriteResponse or SetError. A second call logs and returns without raising
        /// onDone again.
        /// </summary>
        public void Done()
        {
            if (isDone)
            {
                Debug.LogError("Request is already marked as done");
                return;
            }

            if (status == Status.Success
                || status == Status.Error)
            {
                isDone = true;
                onDone.Invoke(this);
            }
            else
            {
                Debug.LogError("Unfinished request cannot be marked as done");
            }
        }

        /// <summary>
        /// Allowed transitions are only New to Executing and Executing to Success or Error. Any
        /// other request is logged and ignored. For example, setting Success while still New leaves
        /// the status New. Nothing can move back to New.
        /// </summary>
        public WebRequest.Status CurrentStatus
        {
            get { return status; }
            private set
            {
                switch (value)
                {
                    case Status.New:
                        Debug.LogError("[" + this.GetType().Name + "]] Cannot reset status as default value; New");
                        break;
                    case Status.Executing:
                        if (status != Status.New)
                        {
                            Debug.LogError("[" + this.GetType().Name + "] Executing must be set during New Status");
                        }
                        else
                        {
                            status = value;
                        }
                        break;
                    case Status.Success:
                        if (status != Status.Executing)
                        {
                            Debug.LogError("[" + this.GetType().Name + "] Success must be set during Executing Status");
                        }
                        else
                        {
                            // Progress is set while the status is still Executing, so the Progress
                            // setter logs no lock error. onProgress fires unless progress already
                            // equals 1.
                            Progress = 1;
                            status = value;
                        }
                        break;
                    case Status.Error:
                        if (status != Status.Executing)
                        {
                            Debug.LogError("[" + this.GetType().Name + "] Error must be set during Executing Status");
                        }
                        else
                        {
                            Progress = 1;
                            status = value;
                        }
                        break;
                    default:
                        break;
                }
            }
        }
        #endregion

        #region Progress / Done
        /// <summary>
        /// Outside Executing this logs an error but still stores the value. onProgress fires only
        /// when the value changes, so setting 0.5 twice raises it once.
        /// </summary>
        public float Progress
        {
            get { return progress; }
            set
            {
                if (status != Status.Executing)
                {
                    Debug.LogErrorFormat(lockError, "WebRequestError");
                }

                if (progress != value)
                {
                    progress = value;
                    onProgress.Invoke(this);
                }
            }
        }

        #endregion
    }

    /// <summary>
    /// Typed request whose response is built by CreateResponse, at most once, after success.
    /// </summary>
    public abstract class WebRequest<RESPONSE> : WebRequest
    {
        private bool isResponseCreated;
        private RESPONSE response = default(RESPONSE);

        protected abstract RESPONSE CreateResponse();

        public virtual RESPONSE Response
        {
            get
            {
                if (!isResponseCreated)
                {
                    // Only a successful request can produce a response. Otherwise the response is
                    // not built and default(RESPONSE) is returned.
                    if (CurrentStatus == WebRequest.Status.Success)
                    {
                        response = CreateResponse();
                        isResponseCreated = true;
                    }
                    else
                    {
                        // isResponseCreated stays false here, so a later read after the request
                        // succeeds will still build the response.
                        Debug.LogError("[" + this.GetType().Name + "] Cannot create response on request : " + Url + "\n" + ResponseString);
                    }
                }
                return response;
            }
        }
    }
}
