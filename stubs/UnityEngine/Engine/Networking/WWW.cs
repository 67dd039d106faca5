// Stand-in for Unity: WWW and WWWForm over real HTTP (see HttpEngine). WWW is yieldable (keepWaiting is !isDone);
// error is null on success and "<code> <reason>" for an HTTP error status; responseHeaders have upper-case keys and
// "STATUS". LoadFromCacheOrDownload keeps downloaded bundles in memory per URL and version (no disk cache).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public partial class WWW : CustomYieldInstruction, IDisposable
    {
        private static readonly Dictionary<string, byte[]> _bundleCache = new Dictionary<string, byte[]>();
        static WWW() { EngineHost.ResetHooks += () => { lock (_bundleCache) _bundleCache.Clear(); }; }

        private readonly HttpTransfer _transfer;
        private readonly byte[] _cached;
        private readonly string _cacheKey;
        private AssetBundle _assetBundle;
        private Dictionary<string, string> _headers;
        private bool _disposed;

        public WWW(string url) : this(url, (byte[])null, null) { }

        public WWW(string url, WWWForm form)
        {
            this.url = url;
            Dictionary<string, string> h = form != null ? form.headers : null;
            _transfer = HttpEngine.Start("POST", url, h, form != null ? form.data : new byte[0], null, 0);
        }

        public WWW(string url, byte[] postData) : this(url, postData, null) { }

        /// <summary>POST when postData is given, else GET.</summary>
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            string contentType = null;
            if (postData != null && (headers == null || !ContainsKey(headers, "Content-Type")))
                contentType = "application/x-www-form-urlencoded";
            _transfer = HttpEngine.Start(postData != null ? "POST" : "GET", url, headers, postData, contentType, 0);
        }

        private WWW(string url, string cacheKey, byte[] cached, bool fromCache)
        {
            this.url = url;
            _cacheKey = cacheKey;
            _cached = cached;
            if (cached == null) _transfer = HttpEngine.Start("GET", url, null, null, null, 0);
        }

        private static bool ContainsKey(Dictionary<string, string> d, string key)
        {
            foreach (var k in d.Keys) if (string.Equals(k, key, StringComparison.OrdinalIgnoreCase)) return true;
            return false;
        }

        /// <summary>A WWW whose assetBundle comes from the in-memory cache when this URL and version were loaded before.</summary>
        public static WWW LoadFromCacheOrDownload(string url, int version) => LoadFromCacheOrDownload(url, version, 0u);

        /// <summary>
        /// The crc argument is ignored here, whereas Unity compares a non-zero CRC against the
        /// downloaded content before loading it and reports an error when they differ.
        /// </summary>
        public static WWW LoadFromCacheOrDownload(string url, int version, uint crc)
        {
            string key = url + "\n" + version;
            byte[] cached;
            lock (_bundleCache) _bundleCache.TryGetValue(key, out cached);
            return new WWW(url, key, cached, true);
        }

        public string url { get; }
        public override bool keepWaiting => !isDone;
        public bool isDone => _cached != null || _transfer.Done;
        public float progress => _cached != null ? 1f : _transfer.DownloadProgress;

        private bool Failed => _transfer != null && (_transfer.NetworkError != null || _transfer.ResponseCode >= 400);

        /// <summary>null while downloading and on success; the network error or "404 Not Found" style text otherwise.</summary>
        public string error
        {
            get
            {
                if (!isDone || _cached != null) return null;
                if (_transfer.NetworkError != null) return _transfer.NetworkError;
                if (_transfer.ResponseCode >= 400) return _transfer.ResponseCode + " " + _transfer.ReasonPhrase;
                return null;
            }
        }

        public byte[] bytes
        {
            get
            {
                if (!isDone) { Debug.LogError("WWW is not ready downloading yet"); return new byte[0]; }
                return _cached ?? _transfer.Body;
            }
        }

        public string text
        {
            get
            {
                if (!isDone) { Debug.LogError("WWW is not ready downloading yet"); return ""; }
                string ct;
                responseHeaders.TryGetValue("CONTENT-TYPE", out ct);
                return HttpEngine.Decode(bytes, ct);
            }
        }

        public Dictionary<string, string> responseHeaders
        {
            get
            {
                if (!isDone || _cached != null) return new Dictionary<string, string>();
                if (_headers != null) return _headers;
                var d = new Dictionary<string, string>();
                if (_transfer.NetworkError == null && _transfer.ResponseCode > 0) d["STATUS"] = _transfer.StatusLine;
                foreach (var h in _transfer.Headers)
                {
                    string k = h.Key.ToUpperInvariant();
                    d[k] = d.TryGetValue(k, out string old) ? old + ", " + h.Value : h.Value;
                }
                return _headers = d;
            }
        }

        /// <summary>The bundle built from the downloaded bytes (see AssetBundle.LoadFromMemory); null on error.</summary>
        public AssetBundle assetBundle
        {
            get
            {
                if (_assetBundle != null) return _assetBundle;
                if (!isDone || error != null) return null;
                byte[] b = bytes;
                if (_cacheKey != null && _cached == null)
                    lock (_bundleCache) _bundleCache[_cacheKey] = b;
                _assetBundle = AssetBundle.LoadFromMemory(b);
                return _assetBundle;
            }
        }

        public void Dispose()
        {
            if (_disposed) return;
            _disposed = true;
            if (_transfer != null) HttpEngine.Abort(_transfer);
        }

        public static string EscapeURL(string s) => EscapeURL(s, Encoding.UTF8);

        /// <summary>Percent-encodes like an HTML form: spaces become '+'.</summary>
        public static string EscapeURL(string s, Encoding e)
        {
            if (s == null) return null;
            if (s == "") return "";
            var sb = new StringBuilder();
            foreach (byte b in (e ?? Encoding.UTF8).GetBytes(s))
            {
                char c = (char)b;
                if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == '-' || c == '_' || c == '.' || c == '*')
                    sb.Append(c);
                else if (c == ' ') sb.Append('+');
                else sb.Append('%').Append(((int)b).ToString("x2"));
            }
            return sb.ToString();
        }

        public static string UnEscapeURL(string s) => UnEscapeURL(s, Encoding.UTF8);

        public static string UnEscapeURL(string s, Encoding e)
        {
            if (s == null) return null;
            var bytes = new List<byte>();
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '+') bytes.Add((byte)' ');
                else if (c == '%' && i + 2 < s.Length && Uri.IsHexDigit(s[i + 1]) && Uri.IsHexDigit(s[i + 2]))
                {
                    bytes.Add(Convert.ToByte(s.Substring(i + 1, 2), 16));
                    i += 2;
                }
                else bytes.AddRange((e ?? Encoding.UTF8).GetBytes(c.ToString()));
            }
            return (e ?? Encoding.UTF8).GetString(bytes.ToArray());
        }
    }

    /// <summary>Form data: urlencoded, or multipart/form-data with a boundary once binary data is added.</summary>
    public partial class WWWForm
    {
        private readonly List<(string name, byte[] data, string fileName, string mime)> _fields = new List<(string, byte[], string, string)>();
        private bool _multipart;
        private readonly string _boundary;

        public WWWForm()
        {
            var rnd = new System.Random();
            const string chars = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
            var sb = new StringBuilder();
            for (int i = 0; i < 40; i++) sb.Append(chars[rnd.Next(chars.Length)]);
            _boundary = sb.ToString();
        }

        public void AddField(string fieldName, string value) => AddField(fieldName, value, Encoding.UTF8);

        public void AddField(string fieldName, string value, Encoding e)
        {
            _fields.Add((fieldName, (e ?? Encoding.UTF8).GetBytes(value ?? ""), null, "text/plain; charset=\"" + (e ?? Encoding.UTF8).WebName + "\""));
        }

        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString(System.Globalization.CultureInfo.InvariantCulture));

        public void AddBinaryData(string fieldName, byte[] contents) => AddBinaryData(fieldName, contents, null, null);
        public void AddBinaryData(string fieldName, byte[] contents, string fileName) => AddBinaryData(fieldName, contents, fileName, null);

        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
        {
            _multipart = true;
            _fields.Add((fieldName, contents ?? new byte[0], fileName ?? fieldName + ".dat", mimeType ?? "application/octet-stream"));
        }

        public Dictionary<string, string> headers
        {
            get
            {
                var d = new Dictionary<string, string>();
                d["Content-Type"] = _multipart ? "multipart/form-data; boundary=\"" + _boundary + "\"" : "application/x-www-form-urlencoded";
                return d;
            }
        }

        public byte[] data
        {
            get
            {
                using (var ms = new MemoryStream())
                {
                    if (!_multipart)
                    {
                        for (int i = 0; i < _fields.Count; i++)
                        {
                            string part = (i > 0 ? "&" : "") + WWW.EscapeURL(_fields[i].name) + "=" + WWW.EscapeURL(Encoding.UTF8.GetString(_fields[i].data));
                            byte[] b = Encoding.ASCII.GetBytes(part);
                            ms.Write(b, 0, b.Length);
                        }
                        return ms.ToArray();
                    }
                    foreach (var f in _fields)
                    {
                        var head = new StringBuilder();
                        head.Append("--").Append(_boundary).Append("\r\n");
                        head.Append("Content-Type: ").Append(f.mime).Append("\r\n");
                        head.Append("Content-disposition: form-data; name=\"").Append(f.name).Append('"');
                        if (f.fileName != null) head.Append("; filename=\"").Append(f.fileName).Append('"');
                        head.Append("\r\n\r\n");
                        byte[] hb = Encoding.UTF8.GetBytes(head.ToString());
                        ms.Write(hb, 0, hb.Length);
                        ms.Write(f.data, 0, f.data.Length);
                        ms.Write(new byte[] { 13, 10 }, 0, 2);
                    }
                    byte[] end = Encoding.ASCII.GetBytes("--" + _boundary + "--\r\n");
                    ms.Write(end, 0, end.Length);
                    return ms.ToArray();
                }
            }
        }
    }
}
