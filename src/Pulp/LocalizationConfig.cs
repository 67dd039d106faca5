/*
 * Inspector settings that Localization loads from Resources: the PlayerPrefs key, the default
 * language id, the languages and the providers, asked in array order.
 */
using UnityEngine;

namespace Pulp
{
    public class LocalizationConfig : MonoBehaviour
    {
        [Header("Languages")]
        public string langPlayerPrefKey = "language";
        public string defaultLangId = "fr";

        public Localization.Language[] languages = new Localization.Language[] {
            new Localization.Language("fr", "Français", Localization.LanguageType.Standard)
        };

        [Header("Providers")]
        public LocalizationProvider[] providers = new LocalizationProvider[0];
    }
}
