// Stand-in for Unity: UnityEngine.Networking.UnityWebRequest over real HTTP (see HttpEngine) with upload/download
// handlers, request/response headers, timeout, Abort; Send()/SendWebRequest() give a yieldable
// UnityWebRequestAsyncOperation that is done when the transfer is. Error texts follow Unity's
// ("Cannot connect to destination host", "HTTP/1.1 404 Not Found", "Request timeout", "Request aborted").
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine.Networking
{
    public partial class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbGET = "GET";
        public const string kHttpVerbPOST = "POST";
        public const string kHttpVerbPUT = "PUT";
        public const string kHttpVerbDELETE = "DELETE";

        public enum Result { InProgress = 0, Success = 1, ConnectionError = 2, ProtocolError = 3, DataProcessingError = 4 }

        private readonly List<KeyValuePair<string, string>> _requestHeaders = new List<KeyValuePair<string, string>>();
        private HttpTransfer _transfer;
        private UnityWebRequestAsyncOperation _operation;
        private bool _delivered;

        public UnityWebRequest() { }
        public UnityWebRequest(string url) { this.url = url; }
        public UnityWebRequest(Uri uri) { url = uri?.ToString(); }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        {
            this.url = url; this.method = method; this.downloadHandler = downloadHandler; this.uploadHandler = uploadHandler;
        }

        public string url { get; set; }
        public Uri uri { get => url == null ? null : new Uri(url); set => url = value?.ToString(); }
        public string method { get; set; } = kHttpVerbGET;
        private DownloadHandler _downloadHandler;

        /// <summary>The handler gets the body once the transfer is seen done (here or through isDone).</summary>
        public DownloadHandler downloadHandler
        {
            get { if (_transfer != null) _ = isDone; return _downloadHandler; }
            set => _downloadHandler = value;
        }
        public UploadHandler uploadHandler { get; set; }
        public int timeout { get; set; }
        public bool disposeDownloadHandlerOnDispose { get; set; } = true;
        public bool disposeUploadHandlerOnDispose { get; set; } = true;

        // ---- factories ----

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);
        public static UnityWebRequest Delete(string uri) => new UnityWebRequest(uri, kHttpVerbDELETE);

        /// <summary>The string is sent url-escaped as application/x-www-form-urlencoded.</summary>
        public static UnityWebRequest Post(string uri, string postData)
        {
            byte[] body = string.IsNullOrEmpty(postData) ? null : Encoding.UTF8.GetBytes(WWW.EscapeURL(postData));
            var r = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(body));
            r.uploadHandler.contentType = "application/x-www-form-urlencoded";
            return r;
        }

        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            byte[] body = formData != null ? formData.data : null;
            var r = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(body != null && body.Length > 0 ? body : null));
            if (formData != null)
                foreach (var h in formData.headers) r.SetRequestHeader(h.Key, h.Value);
            return r;
        }

        public static UnityWebRequest Post(string uri, Dictionary<string, string> formFields)
        {
            var form = new WWWForm();
            if (formFields != null) foreach (var kv in formFields) form.AddField(kv.Key, kv.Value);
            return Post(uri, form);
        }

        public static UnityWebRequest Put(string uri, byte[] bodyData)
            => new UnityWebRequest(uri, kHttpVerbPUT, new DownloadHandlerBuffer(), new UploadHandlerRaw(bodyData));

        public static UnityWebRequest Put(string uri, string bodyData)
            => Put(uri, bodyData == null ? null : Encoding.UTF8.GetBytes(bodyData));

        public static string EscapeURL(string s) => WWW.EscapeURL(s);
        public static string UnEscapeURL(string s) => WWW.UnEscapeURL(s);

        // ---- headers ----

        public void SetRequestHeader(string name, string value)
        {
            if (string.IsNullOrEmpty(name)) throw new ArgumentException("Cannot set a Request Header with a null or empty name");
            if (_transfer != null) throw new InvalidOperationException("UnityWebRequest has already been sent; cannot modify headers");
            _requestHeaders.RemoveAll(h => string.Equals(h.Key, name, StringComparison.OrdinalIgnoreCase));
            _requestHeaders.Add(new KeyValuePair<string, string>(name, value));
        }

        public string GetResponseHeader(string name)
        {
            if (_transfer == null || !_transfer.Done) return null;
            foreach (var h in _transfer.Headers) if (string.Equals(h.Key, name, StringComparison.OrdinalIgnoreCase)) return h.Value;
            return null;
        }

        public Dictionary<string, string> GetResponseHeaders()
        {
            if (_transfer == null || !_transfer.Done || _transfer.NetworkError != null) return null;
            var d = new Dictionary<string, string>();
            foreach (var h in _transfer.Headers) d[h.Key] = d.TryGetValue(h.Key, out string old) ? old + ", " + h.Value : h.Value;
            return d;
        }

        // ---- sending ----

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (_transfer != null) throw new InvalidOperationException("UnityWebRequest has already been sent; it can't be sent again");
            if (IsDisposed) throw new InvalidOperationException("Cannot send a disposed UnityWebRequest");
            byte[] body = uploadHandler != null ? uploadHandler.data : null;
            string contentType = uploadHandler != null && body != null ? uploadHandler.contentType : null;
            _transfer = HttpEngine.Start(method ?? kHttpVerbGET, url, _requestHeaders, body, contentType, timeout);
            _operation = new UnityWebRequestAsyncOperation(this);
            return _operation;
        }

        /// <summary>Older name of SendWebRequest.</summary>
        public UnityWebRequestAsyncOperation Send() => SendWebRequest();

        public void Abort() { HttpEngine.Abort(_transfer); }

        /// <summary>True once the transfer ended; hands the body to the download handler the first time it's seen.</summary>
        public bool isDone
        {
            get
            {
                if (_transfer == null || !_transfer.Done) return false;
                if (!_delivered)
                {
                    _delivered = true;
                    if (_downloadHandler != null && _transfer.NetworkError == null) _downloadHandler.Receive(_transfer.Body, GetResponseHeader("Content-Type"));
                }
                return true;
            }
        }

        public bool isNetworkError => isDone && _transfer.NetworkError != null;
        public bool isHttpError => isDone && _transfer.NetworkError == null && _transfer.ResponseCode >= 400;

        public Result result
        {
            get
            {
                if (!isDone) return Result.InProgress;
                if (_transfer.NetworkError != null) return Result.ConnectionError;
                if (_transfer.ResponseCode >= 400) return Result.ProtocolError;
                return Result.Success;
            }
        }

        public long responseCode => _transfer != null && _transfer.Done ? _transfer.ResponseCode : -1;

        public string error
        {
            get
            {
                if (!isDone) return null;
                if (_transfer.NetworkError != null) return _transfer.NetworkError;
                if (_transfer.ResponseCode >= 400) return _transfer.StatusLine;
                return null;
            }
        }

        public float downloadProgress => _transfer == null ? -1f : _transfer.DownloadProgress;

        internal bool IsDisposed { get; private set; }

        public void Dispose()
        {
            if (IsDisposed) return;
            IsDisposed = true;
            HttpEngine.Abort(_transfer);
            if (disposeDownloadHandlerOnDispose) _downloadHandler?.Dispose();
            if (disposeUploadHandlerOnDispose) uploadHandler?.Dispose();
        }
    }

    /// <summary>The yieldable operation of a sent request: done when the request is.</summary>
    public partial class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(UnityWebRequest request) { webRequest = request; }

        public UnityWebRequest webRequest { get; }

        protected internal override bool IsDoneNow() => webRequest.isDone;
    }

    public partial class DownloadHandler : IDisposable
    {
        private byte[] _data;
        private string _contentType;

        public bool isDone { get; private set; }
        public byte[] data => GetData();
        public string text => GetText();

        protected virtual byte[] GetData() => _data;
        protected virtual string GetText() => _data == null ? null : HttpEngine.Decode(_data, _contentType);

        internal void Receive(byte[] bytes, string contentType)
        {
            _data = bytes;
            _contentType = contentType;
            isDone = true;
            ReceiveContentLengthHeader((ulong)bytes.Length);
            // The bool that ReceiveData returns is ignored in this stub, and result never gives
            // DataProcessingError. In Unity, false from ReceiveData stops the transfer and the
            // request ends with a data processing error.
            ReceiveData(bytes, bytes.Length);
            CompleteContent();
        }

        protected virtual void ReceiveContentLengthHeader(ulong contentLength) { }
        protected virtual bool ReceiveData(byte[] data, int dataLength) => true;
        protected virtual void CompleteContent() { }

        public virtual void Dispose() { }
    }

    public sealed partial class DownloadHandlerBuffer : DownloadHandler
    {
        public DownloadHandlerBuffer() { }
    }

    public partial class UploadHandler : IDisposable
    {
        internal byte[] _data;
        private string _contentType;

        public byte[] data => _data;

        /// <summary>Sent as the request's Content-Type (application/octet-stream when not set).</summary>
        public string contentType
        {
            get => _contentType ?? "application/octet-stream";
            set => _contentType = value;
        }

        public float progress { get; internal set; }

        public virtual void Dispose() { }
    }

    public sealed partial class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { _data = data; }
    }
}
