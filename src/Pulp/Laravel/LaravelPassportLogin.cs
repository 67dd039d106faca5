/*
 * Logs in against a Laravel Passport token endpoint. Login checks LaravelTokenStorage for a token
 * under the URL's domain. If there is none, it raises onLoginBegin and posts a password-grant
 * form. The form holds grant type, scope, credentials and the client config. OnRequestDone stores
 * the returned token under the same domain key and raises onLoggedIn, or raises
 * onInvalidCredentials on error. The domain key is shared with LaravelPassportLogout and
 * LaravelPassportAddAuthHeaders.
 */
using UnityEngine;
using UnityEngine.Events;

using System.Collections.Generic;

namespace Pulp.Laravel
{
    public class LaravelPassportLogin : MonoBehaviour
    {
        /// <summary>
        /// When left unassigned, Login falls back to WebRequestExecutor.Default.
        /// </summary>
        [Header("Requests Executor (Set 'None' to use Default)")]
        public WebRequestExecutor requestExecutor;

        #region Parameters

        [Header("Parameters")]
        public CompositePath url;
        public LaravelPassportClientConfig clientConfig;

        /// <summary>
        /// Passed to LaravelTokenStorage.Set along with the token.
        /// </summary>
        public bool saveToken = true;

        #endregion

        #region Config

        [Header("Config")]
        public string grantType = "password";
        public string scope = "*";

        #endregion

        #region Fields

        /// <summary>
        /// Form keys posted to the token endpoint.
        /// </summary>
        private const string grantTypeKey = "grant_type";
        private const string scopeKey = "scope";
        private const string clientIdKey = "client_id";
        private const string clientSecretKey = "client_secret";
        private const string usernameKey = "username";
        private const string passwordKey = "password";

        [Header("Fields")]
        [SerializeField]
        private string username = string.Empty;

        [SerializeField]
        private string password = string.Empty;

        #endregion

        #region Events

        [Header("Events")]
        public UnityEvent onLoginBegin = new UnityEvent();

        [SerializeField]
        public UnityEvent onLoggedIn = new UnityEvent();

        [SerializeField]
        public UnityEvent onInvalidCredentials = new UnityEvent();

        #endregion

        public string Username
        {
            get { return username; }
            set { username = value; }
        }

        public string Password
        {
            get { return password; }
            set { password = value; }
        }

        /// <summary>
        /// Fire-and-forget: the outcome arrives later through OnRequestDone.
        /// </summary>
        public void Login()
        {
            string domain;
            // A token stored for the url's domain skips login and raises no events at all.
            LaravelTokenModel token = HttpUtils.TryGetDomain((string)url, out domain) ? LaravelTokenStorage.Get(domain) : null;
            if (token == null)
            {
                onLoginBegin.Invoke();

                Dictionary<string, string> form = MakeForm();

                // A POST with no headers and no binary fields. OnRequestDone is wired to the
                // request's onDone.
                LaravelTokenRequest request = WebRequestFactory.Make<LaravelTokenRequest>(HttpMethod.Post, (string)url, null, form, null, OnRequestDone);

                (requestExecutor ?? WebRequestExecutor.Default).Execute(request);
            }
        }

        /// <summary>
        /// The six keys are distinct constants, so Dictionary.Add cannot hit a duplicate key.
        /// clientConfig must be assigned, since its fields are read directly.
        /// </summary>
        private Dictionary<string, string> MakeForm()
        {
            Dictionary<string, string> form = new Dictionary<string, string>();
            form.Add(grantTypeKey, grantType);
            form.Add(scopeKey, scope);
            form.Add(usernameKey, username);
            form.Add(passwordKey, password);
            form.Add(clientIdKey, clientConfig.clientId);
            form.Add(clientSecretKey, clientConfig.clientSecret);

            return form;
        }

        public void OnRequestDone(LaravelTokenRequest request)
        {
            // Every request that ends in the Error status lands here, not only rejected
            // credentials. Timeouts or server errors also raise onInvalidCredentials.
            if (request.IsError)
            {
                onInvalidCredentials.Invoke();
            }
            else
            {
                string domain;
                // The token is stored under the domain of the url, the key Login, Logout and
                // LaravelPassportAddAuthHeaders use.
                if (HttpUtils.TryGetDomain((string)url, out domain))
                {
                    LaravelTokenStorage.Set(domain, request.Response, saveToken);
                }
                // Raised even when no domain could be read from url, in which case nothing was
                // stored.
                onLoggedIn.Invoke();
            }
        }
    }
}
