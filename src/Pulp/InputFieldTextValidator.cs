/*
 * Base class for components that check an InputField's text through IsValid and write back a
 * corrected text when the check fails. Listeners are added on enable, or when InputField is set
 * while the component is active, and removed on disable. Every change that leaves non-empty text
 * is validated, and so is every end of editing. LastValidText holds the text last accepted or
 * written back, and is the fallback when a subclass offers no replacement.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Pulp {
    public abstract class InputFieldTextValidator : MonoBehaviour {
        [Header("Target")]
        [SerializeField]
        private InputField inputField;

        /// <summary>
        /// The field the listeners are actually attached to; it can differ from inputField until
        /// StartListening runs.
        /// </summary>
        private InputField registeredInputField;

        /// <summary>
        /// Holds the text Validate is currently writing, so the change event that the write
        /// triggers is ignored.
        /// </summary>
        private string settingText;

        protected string LastValidText { get; private set; }

        public InputField InputField {
            get {
                return inputField;
            }
            set {
                if (value == inputField) { return; }

                inputField = value;

                if (isActiveAndEnabled) {
                    StartListening();
                }
            }
        }

        public virtual void Refresh() {
            // The this != null test is Unity's check for a destroyed component.
            if (this != null && registeredInputField != null) {
                OnValueChanged(registeredInputField.text);
            }
        }

        private void OnValidate() {
        }

        private void OnEnable() {
            StartListening();
        }

        private void OnDisable() {
            StopListening();
        }

        private void StartListening() {
            // Removes any earlier registration first, so listeners are never added twice.
            StopListening();

            if (inputField != null) {
                inputField.onValueChanged.AddListener(OnValueChanged);
                inputField.onEndEdit.AddListener(OnEndEdit);
                registeredInputField = inputField;
                LastValidText = string.Empty;

                // Checks the text already present in the field.
                OnValueChanged(inputField.text);
            } else {
                LastValidText = null;
            }
        }

        private void StopListening() {
            if (registeredInputField != null) {
                registeredInputField.onValueChanged.RemoveListener(OnValueChanged);
                registeredInputField.onEndEdit.RemoveListener(OnEndEdit);
                registeredInputField = null;
            }
        }

        private void OnValueChanged(string text) {
            // Empty text is let through while typing; OnEndEdit still validates it.
            if (!string.IsNullOrEmpty(text)) {
                Validate(text);
            }
        }

        private void OnEndEdit(string text) {
            Validate(text);
        }

        private void Validate(string text) {
            // Skips the onValueChanged call raised by the write further down.
            if (text == settingText) { return; }

            string textToSet = null;
            var valid = IsValid(text, out textToSet);

            if (valid) {
                LastValidText = text;
                return;
            }

            // A null replacement falls back to the last valid text.
            textToSet = textToSet == null ? LastValidText : textToSet;
            settingText = textToSet;
            registeredInputField.text = textToSet;
            settingText = null;
            LastValidText = textToSet;
        }

        protected abstract bool IsValid(string text, out string validText);
    }
}
