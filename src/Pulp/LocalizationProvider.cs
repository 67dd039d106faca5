/*
 * Base for string sources that Localization initialises once and then queries through callbacks.
 */
using System;
using UnityEngine;

namespace Pulp
{
    public abstract class LocalizationProvider : MonoBehaviour
    {
        public abstract void Init(LocalizationConfig config);
        public abstract void GetString(string key, string lang, Action<bool, string> callback);
    }
}
