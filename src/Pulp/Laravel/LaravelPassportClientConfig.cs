/*
 * Asset holding the client id and secret that LaravelPassportLogin.MakeForm posts.
 */
using UnityEngine;

namespace Pulp.Laravel
{
    public class LaravelPassportClientConfig : ScriptableObject
    {
        public string clientId = string.Empty;

        public string clientSecret = string.Empty;
    }
}
