/*
 * Clears the stored Laravel token for the domain of url and then raises onLogout.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Pulp.Laravel
{
    public class LaravelPassportLogout : MonoBehaviour
    {
        public CompositePath url;

        public UnityEvent onLogout = new UnityEvent();

        /// <summary>
        /// Helpers that add or remove onLogout listeners.
        /// </summary>
        public void OnLogoutAddListener(UnityAction onLogout)
        {
            this.onLogout.AddListener(onLogout);
        }

        public void OnLogoutRemoveListener(UnityAction onLogout)
        {
            this.onLogout.RemoveListener(onLogout);
        }

        public void LogOut()
        {
            string domain;
            // Clears by the url's domain, the key the token was stored under.
            if (HttpUtils.TryGetDomain((string)url, out domain))
            {
                LaravelTokenStorage.Clear(domain);
            }
            // Raised even when no domain could be read and nothing was cleared.
            onLogout.Invoke();
        }
    }
}
