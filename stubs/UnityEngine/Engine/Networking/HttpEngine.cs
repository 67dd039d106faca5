// Stand-in for Unity: the HTTP transport under WWW and UnityWebRequest. Real HTTP through one shared HttpClient on
// the thread pool (no proxy, no cookie jar, redirects followed); file:// URLs are read from disk. Callers poll the
// shared state from the frame loop, so the main thread never blocks.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>State of one transfer, written by the worker and read by the frame loop.</summary>
    internal sealed class HttpTransfer
    {
        public volatile bool Done;
        public long ResponseCode;
        public string ReasonPhrase = "";
        public string HttpVersion = "1.1";
        public string NetworkError;          // null unless no HTTP response arrived
        public readonly List<KeyValuePair<string, string>> Headers = new List<KeyValuePair<string, string>>();
        public byte[] Body = new byte[0];
        public long Downloaded, Total = -1;
        public readonly CancellationTokenSource Cancel = new CancellationTokenSource();
        public volatile bool Aborted, TimedOut;

        public float DownloadProgress => Done ? 1f : Total > 0 ? Math.Min(1f, (float)Interlocked.Read(ref Downloaded) / Total) : 0f;
        public string StatusLine => "HTTP/" + HttpVersion + " " + ResponseCode + " " + ReasonPhrase;
    }

    internal static class HttpEngine
    {
        private static readonly HttpClient Client = new HttpClient(new SocketsHttpHandler
        {
            UseProxy = false,
            UseCookies = false,
            AllowAutoRedirect = true,
            AutomaticDecompression = DecompressionMethods.All,
        })
        { Timeout = System.Threading.Timeout.InfiniteTimeSpan };

        public static HttpTransfer Start(string method, string url, IEnumerable<KeyValuePair<string, string>> headers,
            byte[] body, string contentType, int timeoutSeconds)
        {
            var tr = new HttpTransfer();
            var headerList = headers == null ? new List<KeyValuePair<string, string>>() : new List<KeyValuePair<string, string>>(headers);
            if (timeoutSeconds > 0) tr.Cancel.CancelAfter(TimeSpan.FromSeconds(timeoutSeconds));
            Task.Run(() => Run(tr, method, url, headerList, body, contentType));
            return tr;
        }

        private static async Task Run(HttpTransfer tr, string method, string url, List<KeyValuePair<string, string>> headers, byte[] body, string contentType)
        {
            try
            {
                if (url != null && url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                {
                    string path = Uri.UnescapeDataString(new Uri(url).LocalPath);
                    if (!File.Exists(path)) { tr.NetworkError = "Cannot connect to destination host"; return; }
                    tr.Body = await File.ReadAllBytesAsync(path, tr.Cancel.Token);
                    tr.Downloaded = tr.Total = tr.Body.Length;
                    return;
                }

                Uri uri;
                if (!Uri.TryCreate(url, UriKind.Absolute, out uri) || (uri.Scheme != "http" && uri.Scheme != "https"))
                {
                    tr.NetworkError = "Cannot resolve destination host";
                    return;
                }

                using (var msg = new HttpRequestMessage(new HttpMethod(method), uri))
                {
                    if (body != null)
                    {
                        msg.Content = new ByteArrayContent(body);
                        if (!string.IsNullOrEmpty(contentType)) msg.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
                    }
                    foreach (var h in headers)
                    {
                        if (string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase))
                        {
                            if (msg.Content != null) { msg.Content.Headers.Remove("Content-Type"); msg.Content.Headers.TryAddWithoutValidation("Content-Type", h.Value); }
                            continue;
                        }
                        if (!msg.Headers.TryAddWithoutValidation(h.Key, h.Value) && msg.Content != null)
                            msg.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }

                    using (var resp = await Client.SendAsync(msg, HttpCompletionOption.ResponseHeadersRead, tr.Cancel.Token))
                    {
                        tr.ResponseCode = (long)resp.StatusCode;
                        tr.ReasonPhrase = resp.ReasonPhrase ?? "";
                        tr.HttpVersion = resp.Version.Major + "." + resp.Version.Minor;
                        foreach (var h in resp.Headers) tr.Headers.Add(new KeyValuePair<string, string>(h.Key, string.Join(", ", h.Value)));
                        foreach (var h in resp.Content.Headers) tr.Headers.Add(new KeyValuePair<string, string>(h.Key, string.Join(", ", h.Value)));
                        tr.Total = resp.Content.Headers.ContentLength ?? -1;
                        using (var stream = await resp.Content.ReadAsStreamAsync(tr.Cancel.Token))
                        using (var ms = new MemoryStream())
                        {
                            var buffer = new byte[16384];
                            int n;
                            while ((n = await stream.ReadAsync(buffer, 0, buffer.Length, tr.Cancel.Token)) > 0)
                            {
                                ms.Write(buffer, 0, n);
                                Interlocked.Add(ref tr.Downloaded, n);
                            }
                            tr.Body = ms.ToArray();
                        }
                    }
                }
            }
            catch (OperationCanceledException)
            {
                if (tr.Aborted) tr.NetworkError = "Request aborted";
                else { tr.TimedOut = true; tr.NetworkError = "Request timeout"; }
                tr.ResponseCode = 0;
            }
            catch (HttpRequestException e)
            {
                tr.NetworkError = e.InnerException is System.Net.Sockets.SocketException se && se.SocketErrorCode == System.Net.Sockets.SocketError.HostNotFound
                    ? "Cannot resolve destination host" : "Cannot connect to destination host";
                tr.ResponseCode = 0;
            }
            catch (Exception e)
            {
                tr.NetworkError = e.Message;
                tr.ResponseCode = 0;
            }
            finally
            {
                tr.Done = true;
            }
        }

        public static void Abort(HttpTransfer tr)
        {
            if (tr == null || tr.Done) return;
            tr.Aborted = true;
            tr.Cancel.Cancel();
        }

        /// <summary>Decodes with the charset of the Content-Type header, UTF-8 by default.</summary>
        public static string Decode(byte[] bytes, string contentType)
        {
            if (bytes == null) return "";
            System.Text.Encoding enc = System.Text.Encoding.UTF8;
            if (contentType != null)
            {
                int i = contentType.IndexOf("charset=", StringComparison.OrdinalIgnoreCase);
                if (i >= 0)
                {
                    string cs = contentType.Substring(i + 8).Trim().Trim('"', '\'');
                    int end = cs.IndexOfAny(new[] { ';', ' ' });
                    if (end >= 0) cs = cs.Substring(0, end);
                    try { enc = System.Text.Encoding.GetEncoding(cs); } catch (Exception) { }
                }
            }
            return enc.GetString(bytes);
        }
    }
}
