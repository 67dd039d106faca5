using UnityEngine;
using UnityEngine.Events;

namespace Pulp.Laravel
{
    public class LaravelPassportLogout : MonoBehaviour
    {
        public CompositePath url;

        public UnityEvent onLogout = new UnityEvent();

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
            // Clears by url root; only effective if that matches the key the token was stored
            // under.
            LaravelTokenStorage.Clear((string)url.Root);
            onLogout.Invoke();
        }
    }
}
