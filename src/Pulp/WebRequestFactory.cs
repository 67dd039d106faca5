using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;

namespace Pulp
{
    /// <summary>
    /// Builds a WebRequest subclass in one call. It sets method and URL while the request is still
    /// New and copies any non-empty header and field dictionaries. It also forwards onDone to a
    /// typed callback.
    /// </summary>
    public static class WebRequestFactory
    {
        public static REQUEST Make<REQUEST>(HttpMethod method, string url,
                                            Dictionary<string, string> headers,
                                            Dictionary<string, string> formFields,
                                            Dictionary<string, byte[]> binaryFields,
                                            UnityAction<REQUEST> onDone)
            where REQUEST : WebRequest, new()
        {
            REQUEST webRequest = new REQUEST();
            // Method and Url are assigned first, while the status is New, since their setters
            // ignore values in any other state.
            webRequest.Method = method;
            webRequest.Url = url;
            // Null or empty dictionaries are skipped rather than iterated.
            if (headers != null && headers.Count > 0)
            {
                webRequest.SetHeaders(headers);
            }
            if (formFields != null && formFields.Count > 0)
            {
                webRequest.SetFormFields(formFields);
            }
            if (binaryFields != null && binaryFields.Count > 0)
            {
                webRequest.SetBinaryFields(binaryFields);
            }

            // The cast holds because the event is raised with this same REQUEST instance. onDone
            // must be non-null, or the listener throws when the request completes.
            webRequest.onDone.AddListener((WebRequest req) => onDone.Invoke((REQUEST)req));

            return webRequest;
        }
    }
}
