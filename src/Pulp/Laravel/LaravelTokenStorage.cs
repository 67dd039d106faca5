using System.Collections.Generic;
using UnityEngine;

namespace Pulp.Laravel
{
    /// <summary>
    /// Tokens by domain: kept in memory for the session, and in PlayerPrefs when persisted.
    /// </summary>
    public static class LaravelTokenStorage
    {
        private const string playerPrefsKeyPrefix = "LaravelToken.";

        private static Dictionary<string, LaravelTokenModel> tokens = new Dictionary<string, LaravelTokenModel>();

        public static LaravelTokenModel Get(string domain)
        {
            LaravelTokenModel token;
            if (!tokens.TryGetValue(domain, out token) && PlayerPrefs.HasKey(playerPrefsKeyPrefix + domain))
            {
                token = JsonUtility.FromJson<LaravelTokenModel>(PlayerPrefs.GetString(playerPrefsKeyPrefix + domain));
                tokens[domain] = token;
            }
            return token;
        }

        /// <summary>
        /// Without persist, a token persisted earlier for the domain is removed from PlayerPrefs.
        /// </summary>
        public static void Set(string domain, LaravelTokenModel token, bool persist)
        {
            tokens[domain] = token;
            if (persist)
            {
                PlayerPrefs.SetString(playerPrefsKeyPrefix + domain, JsonUtility.ToJson(token));
            }
            else
            {
                PlayerPrefs.DeleteKey(playerPrefsKeyPrefix + domain);
            }
            PlayerPrefs.Save();
        }

        public static void Clear(string domain)
        {
            tokens.Remove(domain);
            PlayerPrefs.DeleteKey(playerPrefsKeyPrefix + domain);
            PlayerPrefs.Save();
        }
    }
}
