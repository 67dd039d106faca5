using Pulp;
using Pulp.Laravel;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class PulpWebLaravelTests : EngineTest, IClassFixture<StubServer>
    {
        readonly StubServer server;
        CompositePath host;
        LaravelPassportLogin login;
        LaravelLoginListener listener;
        /// <summary>
        /// Counters incremented by the listener's onLoggedIn and onInvalidCredentials events.
        /// </summary>
        int loggedIn, invalid;

        public PulpWebLaravelTests(StubServer server)
        {
            this.server = server;
            // Clears any token stored for this host by an earlier test, which would otherwise
            // authorize this test's requests.
            LaravelTokenStorage.Clear("127.0.0.1");
        }

        CompositePath Path(string path, CompositePath parent)
        {
            var p = ScriptableObject.CreateInstance<CompositePath>();
            p.m_default = parent;
            p.m_path = path;
            p.m_type = CompositePath.Type.None;
            return p;
        }

        /// <summary>The scene: the default executor adding the auth headers, a login form (user name and password
        /// fields, a button) and a listener relaying the login's events.</summary>
        void Scene(string password)
        {
            // The host path is the server URL as given, with no parent path.
            host = Path(server.Url, null);
            UnityWebRequestExecutor executor = Build<UnityWebRequestExecutor>("Executor");
            executor.awakeAction = DefaultableBehaviourAwakeAction.AlwaysSetAsDefault;
            LaravelPassportAddAuthHeaders auth = executor.gameObject.AddComponent<LaravelPassportAddAuthHeaders>();
            // Hooking OnPrepareRequest to onPrepareRequest lets the auth component act on each
            // request before this executor sends it.
            EngineHost.AddPersistentListener<WebRequest>(executor.onPrepareRequest, auth.OnPrepareRequest);

            login = Build<LaravelPassportLogin>("Login");
            login.url = Path("oauth/token", host);
            login.clientConfig = ScriptableObject.CreateInstance<LaravelPassportClientConfig>();
            login.clientConfig.clientId = "2";
            login.clientConfig.clientSecret = "stub-passport-client-secret";
            InputField user = Build<InputField>("User");
            // Each change to the field's text is copied into the login's Username; the password
            // field below does the same for Password.
            EngineHost.AddPersistentListener<string>(user.onValueChanged, v => login.Username = v);
            InputField pass = Build<InputField>("Password");
            EngineHost.AddPersistentListener<string>(pass.onValueChanged, v => login.Password = v);
            Button button = Build<Button>("LoginButton");
            EngineHost.AddPersistentListener(button.onClick, login.Login);
            listener = Build<LaravelLoginListener>("Listener");
            // The listener relays events from this login component.
            listener.Target = login;
            listener.onLoggedIn.AddListener(() => loggedIn++);
            listener.onInvalidCredentials.AddListener(() => invalid++);
            // Everything is activated only after wiring, so the typed text and the tap reach
            // active components.
            foreach (Component c in new Component[] { executor, login, user, pass, button, listener })
                c.gameObject.SetActive(true);

            EngineHost.TypeText(user.gameObject, "demo@example.com", false);
            EngineHost.TypeText(pass.gameObject, password, false);
            // The tap fires the button's persistent Login listener, which sends the token request.
            EngineHost.Tap(button.gameObject);
        }

        /// <summary>Asks the server who the caller is, through the default executor.</summary>
        WebRequest CurrentUser()
        {
            WebRequest done = null;
            WebRequestExecutor.Default.Execute(WebRequestFactory.Make<WebRequest>(HttpMethod.Get, Path("api/user", host), null, null, null, r => done = r));
            Assert.True(StubServer.RunFramesUntil(() => done != null));
            return done;
        }

        [Fact]
        public void LoggingInAuthorizesLaterRequestsToTheDomainUntilLogout()
        {
            Scene("demo-password");
            // The token arrives only after the round trip, so frames are pumped until onLoggedIn
            // fires once.
            Assert.True(StubServer.RunFramesUntil(() => loggedIn == 1));

            WebRequest user = CurrentUser();
            Assert.True(user.IsSuccess);
            // A success for "api/user" with the typed email shows the stored token was added to
            // the request.
            Assert.Contains("\"email\":\"demo@example.com\"", user.ResponseString);

            LaravelPassportLogout logout = Build<LaravelPassportLogout>("Logout");
            // The logout is pointed at the same token URL as the login.
            logout.url = login.url;
            int loggedOut = 0;
            logout.onLogout.AddListener(() => loggedOut++);
            logout.gameObject.SetActive(true);
            logout.LogOut();

            // loggedOut is checked right after LogOut, with no frame pumped in between.
            Assert.Equal(1, loggedOut);
            // After logout the same request is refused with 401, so the token is no longer sent.
            Assert.Equal(401, CurrentUser().ResponseCode);
        }

        [Fact]
        public void AWrongPasswordIsReportedAsInvalidCredentialsAndKeepsNoToken()
        {
            Scene("wrong");
            Assert.True(StubServer.RunFramesUntil(() => invalid == 1));

            Assert.Equal(0, loggedIn);
            // The wrong password leaves no token, so the user request is refused.
            Assert.Equal(401, CurrentUser().ResponseCode);
        }
    }
}
