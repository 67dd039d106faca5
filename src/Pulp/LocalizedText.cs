/*
 * Keeps a UI Text showing the localized string for a key, asking again on Start, on enable, when
 * the key or default changes, when the selected language changes, and on Inspector edits in play
 * mode. Lookups are asynchronous, so a reply is dropped if the key changed or the component was
 * destroyed meanwhile. For an Arabic language it reverses line order, mirrors left and right
 * alignment and enables a FlipLines component, undoing the mirroring and disabling FlipLines when
 * switching back.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using ArabicSupport;
using Text = UnityEngine.UI.Text;

namespace Pulp
{
    [RequireComponent(typeof(Text))]
    public class LocalizedText : MonoBehaviour
    {
        [SerializeField] private string key; // Localization key
        [SerializeField] private string defaultText;
        private Text text;
        private FlipLines flipLines;
        /// <summary>
        /// The mode last applied, so alignment is mirrored only on a switch, not on every refresh;
        /// it starts false, so the authored alignment is taken as the non-Arabic one.
        /// </summary>
        private bool isArabic;

        public Text Text
        {
            get
            {
                // Fetched on demand so callers work before Awake; on a destroyed component the
                // cached value, possibly null, is returned with no lookup.
                if (text == null && this != null) {
                    text = GetComponent<Text>();
                }
                return text;
            }
        }

        public string Key {
            get { return key; }
            set {
                key = value;
                Refresh();
            }
        }

        public string DefaultText {
            get { return defaultText; }
            set {
                defaultText = value;
                Refresh();
            }
        }

        private void Awake()
        {
            text = GetComponent<Text>();
        }

        private void OnValidate()
        {
            // Inspector edits change the shown text only in play mode; in edit mode nothing is
            // looked up.
            if (Application.isEditor && Application.isPlaying)
                Refresh();
        }

        private void Start()
        {
            Refresh();
        }

        private void OnEnable()
        {
            // Paired with the removal in OnDisable, so the static event never calls disabled or
            // destroyed components.
            Localization.onSelectedLanguageChange.AddListener(Refresh);
            Refresh();
        }

        private void OnDisable()
        {
            Localization.onSelectedLanguageChange.RemoveListener(Refresh);
        }

        public void Set(string key, string defaultText)
        {
            this.key = key;
            this.defaultText = defaultText;
            Refresh();
        }

        public virtual void Refresh()
        {
            Localization.Language lang = Localization.SelectedLanguage;

            // Update Arabic mode if needed
            if (lang != null) {
                bool arabic = lang.type == Localization.LanguageType.Arabic;
                // Layout flips only when the mode changes: French to Arabic mirrors MiddleLeft to
                // MiddleRight once, and Arabic back to French mirrors it back. A null language
                // leaves the mode as it was.
                if (arabic != isArabic) {
                    SetVisualLinesFlip(arabic);
                    FlipHorizontalAlignment();
                }
                isArabic = arabic;
            }

            // Captured so a late reply for an older key is ignored.
            string currentKey = key;

            // Refresh text
            TryGetText((success, value) => {
                // Check if it's still worth updating
                if (this == null || currentKey != key)
                    return;

                // Success and failure are shown alike; on failure the value is the default text.
                Text.text = FormatString(value);
            });
        }

        protected virtual void TryGetText(UnityAction<bool, string> callback)
        {
            Localization.TryGetText(key, defaultText, callback);
        }

        private void FlipHorizontalAlignment()
        {
            // Through the property, as this can run before Awake (a Key set on an inactive object).
            Text text = Text;
            // Only left and right anchors change, centred ones stay, and mirroring twice restores
            // the original.
            switch (text.alignment) {
                case TextAnchor.MiddleRight:
                    text.alignment = TextAnchor.MiddleLeft;
                    break;
                case TextAnchor.MiddleLeft:
                    text.alignment = TextAnchor.MiddleRight;
                    break;
                case TextAnchor.LowerRight:
                    text.alignment = TextAnchor.LowerLeft;
                    break;
                case TextAnchor.LowerLeft:
                    text.alignment = TextAnchor.LowerRight;
                    break;
                case TextAnchor.UpperRight:
                    text.alignment = TextAnchor.UpperLeft;
                    break;
                case TextAnchor.UpperLeft:
                    text.alignment = TextAnchor.UpperRight;
                    break;
            }
        }

        private void SetVisualLinesFlip(bool flip)
        {
            // An existing FlipLines is reused and one is added only when Arabic first needs it;
            // switching back only disables it.
            if (flipLines == null) {
                flipLines = GetComponent<FlipLines>();
            }

            if (flip) {
                if (flipLines == null) {
                    flipLines = gameObject.AddComponent<FlipLines>();
                }
                flipLines.enabled = true;
            } else if (flipLines != null) {
                flipLines.enabled = false;
            }
        }

        private string FormatString(string str)
        {
            if (isArabic) {
                // Reverses the order of lines, not their characters: "a\nb\nc" becomes "c\nb\na".
                string[] lines = str.Split('\n');
                Array.Reverse(lines);
                return string.Join("\n", lines);
            }

            return str;
        }
    }
}
