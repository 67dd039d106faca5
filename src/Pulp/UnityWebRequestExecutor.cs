using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace Pulp
{
    /// <summary>
    /// Sends each request through UnityWebRequest in a coroutine of its own. It becomes
    /// WebRequestExecutor.Default through its awakeAction or SetAsDefault.
    /// </summary>
    public class UnityWebRequestExecutor : WebRequestExecutor
    {
        public override void Execute(WebRequest request)
        {
            StartCoroutine(ExecuteCoroutine(request));
        }

        private IEnumerator ExecuteCoroutine(WebRequest request)
        {
            // Listeners may still add headers here; Lock refuses any change after it.
            onPrepareRequest.Invoke(request);
            request.Lock();

            using (UnityWebRequest unityWebRequest = CreateUnityWebRequest(request))
            {
                foreach (KeyValuePair<string, string> header in request.GetHeaders())
                {
                    unityWebRequest.SetRequestHeader(header.Key, header.Value);
                }

                AsyncOperation operation = unityWebRequest.SendWebRequest();
                onRequestSent.Invoke(request);
                yield return operation;

                if (unityWebRequest.isNetworkError || unityWebRequest.isHttpError)
                {
                    request.SetError(unityWebRequest.responseCode, unityWebRequest.error);
                }
                else
                {
                    request.WriteResponse(unityWebRequest.responseCode, unityWebRequest.downloadHandler.data);
                }
            }

            request.Done();
            onRequestDone.Invoke(request);
        }

        /// <summary>
        /// A GET sends the form fields in the query string; other methods send them, with the
        /// binary fields, as a form body.
        /// </summary>
        private static UnityWebRequest CreateUnityWebRequest(WebRequest request)
        {
            if (request.Method == HttpMethod.Get)
            {
                string url = request.Url;
                foreach (KeyValuePair<string, string> field in request.GetFormFields())
                {
                    url += (url.Contains("?") ? "&" : "?") + Uri.EscapeDataString(field.Key) + "=" + Uri.EscapeDataString(field.Value ?? string.Empty);
                }
                return UnityWebRequest.Get(url);
            }

            WWWForm form = new WWWForm();
            foreach (KeyValuePair<string, string> field in request.GetFormFields())
            {
                form.AddField(field.Key, field.Value ?? string.Empty);
            }
            foreach (KeyValuePair<string, byte[]> field in request.GetBinaryFields())
            {
                form.AddBinaryData(field.Key, field.Value);
            }

            UnityWebRequest unityWebRequest = UnityWebRequest.Post(request.Url, form);
            unityWebRequest.method = request.Method.ToString().ToUpperInvariant();
            return unityWebRequest;
        }
    }
}
