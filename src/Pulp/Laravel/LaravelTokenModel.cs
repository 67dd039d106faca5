using System;

namespace Pulp.Laravel
{
    /// <summary>
    /// The Passport token reply, read with JsonUtility; field names follow the reply's keys.
    /// </summary>
    [Serializable]
    public class LaravelTokenModel
    {
        public string token_type = string.Empty;
        public int expires_in;
        public string access_token = string.Empty;
        public string refresh_token = string.Empty;

        public static explicit operator string(LaravelTokenModel token)
        {
            return token != null ? token.access_token : null;
        }
    }
}
