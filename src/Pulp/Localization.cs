/*
 * Holds the language list and the selected language as static state, and turns localization keys
 * into strings through an ordered chain of providers. The public properties and TryGetText
 * overloads call InitIfNotInitialized first, which loads the LocalizationConfig resource, copies
 * its languages and providers, initialises each provider and restores the saved language from
 * PlayerPrefs. Lookups are asynchronous: providers are asked one after another through callbacks
 * until one succeeds, and Arabic results are reshaped before being passed on. Changing the
 * selected language saves its id and raises onSelectedLanguageChange.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Pulp
{
    public static class Localization
    {
        // -- Types

        public enum LanguageType
        {
            /// <summary>
            /// Arabic turns on reshaping here and right-to-left handling in LocalizedText; None is
            /// reported when no language is selected.
            /// </summary>
            None = 0,
            Standard = 1,
            Arabic = 2,
        }

        [System.Serializable]
        public class Language
        {
            public string id;
            public string name;
            public LanguageType type;

            public Language(string id, string name, LanguageType type)
            {
                this.id = id;
                this.name = name;
                this.type = type;
            }
        }

        // -- Fields

        private static string LangPrefKey { get { return Config.langPlayerPrefKey; } }

        /// <summary>
        /// Raised only when the selection changes to a different, non-null language.
        /// </summary>
        public static UnityEvent onSelectedLanguageChange = new UnityEvent();

        private static LocalizationConfig config;
        private static bool isInitialized = false;
        private static List<Language> languages;
        private static Language selectedLanguage;
        public static string defaultLanguageId = "fr";
        private static List<LocalizationProvider> providers;

        // -- Properties

        /// <summary>
        /// If needed, lazy-load the resource "LocalizationConfig"
        /// </summary>
        public static LocalizationConfig Config {
            get {
                if (config == null) {
                    // LocalizationConfig is a component, so the resource must be a prefab in a
                    // Resources folder carrying it.
                    config = Resources.Load<LocalizationConfig>("LocalizationConfig");

                    if (ReferenceEquals(config, null)) {
                        Debug.LogError("Cannot load resource LocalizationConfig");
                        // The new GameObject carries the component's default field values, so
                        // callers get a French-only list and no providers rather than a null
                        // config.
                        config = new GameObject().AddComponent<LocalizationConfig>();
                    }
                }

                return config;
            }
        }

        public static Language SelectedLanguage
        {
            get
            {
                InitIfNotInitialized();
                return selectedLanguage;
            }
            private set
            {
                // Null and re-selecting the current language are ignored, so an unknown id neither
                // clears the selection nor fires the event.
                if (value == selectedLanguage || value == null)
                    return;

                // Updated active language
                selectedLanguage = value;

                // Persist this value
                PlayerPrefs.SetString(LangPrefKey, value.id);

                // Notify observers
                onSelectedLanguageChange.Invoke();
            }
        }

        public static string SelectedLanguageId
        {
            get
            {
                InitIfNotInitialized();
                return selectedLanguage != null ? selectedLanguage.id : null;
            }
            set
            {
                InitIfNotInitialized();
                // FindLanguage gives null for an unknown id, which the setter ignores, so the
                // previous language stays selected.
                SelectedLanguage = FindLanguage(value);
            }
        }

        public static LanguageType SelectedLanguageType
        {
            get
            {
                InitIfNotInitialized();
                return selectedLanguage != null ? selectedLanguage.type : LanguageType.None;
            }
        }

        public static List<Language> Languages
        {
            get
            {
                InitIfNotInitialized();
                return languages;
            }
        }

        private static Language FindLanguage(string id)
        {
            // Null entries are skipped; with duplicate ids the first match wins.
            return languages != null ? languages.Find(l => l != null && l.id == id) : null;
        }

        // -- Methods

        public static void InitIfNotInitialized()
        {
            if (isInitialized)
                return;

            // Load config
            LocalizationConfig conf = Config;

            // Take language list
            languages = new List<Language>(conf.languages);
            // Both lists are copies, so replacing entries in the config arrays after
            // initialisation does not change them.
            providers = new List<LocalizationProvider>(conf.providers);

            // Init providers
            foreach (LocalizationProvider provider in providers) {
                provider.Init(conf);
            }

            // Activate invariant state
            isInitialized = true;
            // isInitialized is already true, so the setter's own InitIfNotInitialized call returns
            // at once instead of recursing. A saved id matching no language leaves the selection
            // null, so the default id is tried next; e.g. saved "de" with only "fr" listed ends on
            // "fr".
            SelectedLanguageId = PlayerPrefs.GetString(LangPrefKey, conf.defaultLangId);
            if (selectedLanguage == null)
                SelectedLanguageId = conf.defaultLangId;
        }

        /// <summary>
        /// With no default given, a missing key reports (false, null).
        /// </summary>
        public static void TryGetText(string key, UnityAction<bool, string> callback)
        {
            InitIfNotInitialized();
            TryGetText(selectedLanguage, key, null, callback);
        }

        public static void TryGetText(string key, string defaultValue, UnityAction<bool, string> callback)
        {
            InitIfNotInitialized();
            TryGetText(selectedLanguage, key, defaultValue, callback);
        }

        public static void TryGetText(string key, string defaultValue, string languageId, UnityAction<bool, string> callback)
        {
            InitIfNotInitialized();
            // Looks the language up by id regardless of the current selection; an id with no match
            // gives a null language and so the default value.
            TryGetText(languages.Find(l => l.id == languageId), key, defaultValue, callback);
        }

        private static void TryGetText(Language lang, string key, string defaultValue, UnityAction<bool, string> callback)
        {
            if (lang == null || string.IsNullOrEmpty(key)) {
                callback.Invoke(false, defaultValue);
                return;
            }
            TryGetText(lang, key, defaultValue, 0, callback);
        }

        /// <summary>
        /// Try to localize a string.
        /// </summary>
        private static void TryGetText(Language lang, string key, string defaultValue, int providerIndex, UnityAction<bool, string> callback)
        {
            // FAIL: use default value
            if (string.IsNullOrEmpty(key) || lang == null) {
                callback.Invoke(false, defaultValue);
                return;
            }

            // Should stop
            if (providerIndex >= providers.Count) {
                // Past the last provider, or with none configured, the default value is reported
                // as a failure.
                callback.Invoke(false, defaultValue);
                return;
            }

            // Try with providers
            providers[providerIndex].GetString(key, lang.id, (bool success, string value) => {
                // OK
                if (success) {
                    // Only values from a provider are reshaped, with Tashkeel and Hindu digits
                    // off; the default value is passed on as given.
                    if (lang.type == LanguageType.Arabic) {
                        value = ArabicSupport.ArabicFixer.Fix(value, false, false);
                    }
                    callback.Invoke(true, value);
                } else {
                    // The next provider is tried from inside the callback, so providers may answer
                    // later. E.g. with two providers where only the second knows the key, provider
                    // 0 reports false, then provider 1's value is returned.
                    TryGetText(lang, key, defaultValue, providerIndex + 1, callback);
                }
            });
        }

        public static void TryGetFormattedText(string key, string defaultValue, UnityAction<bool, string> callback, params object[] parameters)
        {
            TryGetText(key, defaultValue, (bool success, string value) => {
                if (success) {
                    // The localized value is a composite format string, so {0}, {1} and so on are
                    // filled from parameters, and every index it uses must be below
                    // parameters.Length or string.Format throws. A failed lookup returns the
                    // default without formatting.
                    callback.Invoke(true, string.Format(value, parameters));
                } else {
                    callback.Invoke(false, defaultValue);
                }
            });
        }

        public static string GetPrefLanguage(string defaultLangName)
        {
            // Reads the saved id without initialising; the argument is returned when nothing is
            // saved.
            return PlayerPrefs.GetString(LangPrefKey, defaultLangName);
        }
    }
}
