/*
 * Adds a Bearer Authorization header to a WebRequest when a token is stored for the domain of its
 * URL.
 */
using UnityEngine;

using Pulp;

namespace Pulp.Laravel
{
    public class LaravelPassportAddAuthHeaders : MonoBehaviour
    {
        /// <summary>
        /// Fits a WebRequestEvent listener. SetHeader only takes effect while the request is still
        /// New, so this must run before the request is locked.
        /// </summary>
        public void OnPrepareRequest(WebRequest request)
        {
            string domain;
            if (HttpUtils.TryGetDomain(request.Url, out domain))
            {
                LaravelTokenModel token = LaravelTokenStorage.Get(domain);
                if (token != null)
                {
                    request.SetHeader("Authorization", "Bearer " + (string)token);
                }
            }
        }
    }
}
