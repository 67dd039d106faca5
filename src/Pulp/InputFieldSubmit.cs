/*
 * Raises onSubmit with the text when editing ends through Return or keypad Enter.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Pulp {
    [RequireComponent(typeof(InputField))]
    public class InputFieldSubmit : MonoBehaviour {
        private InputField input;

        public StringEvent onSubmit = new StringEvent();

        private void OnEnable() {
            // The field is looked up on each enable and listened to until disable.
            input = GetComponent<InputField>();
            input.onEndEdit.AddListener(OnEndEdit);
        }

        private void OnDisable() {
            if (input != null) {
                input.onEndEdit.RemoveListener(OnEndEdit);
            }
        }

        private void OnEndEdit(string value) {
            // onEndEdit also fires when focus is lost, so only a key pressed in this frame counts
            // as a submit.
            if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter)) {
                onSubmit.Invoke(value);
            }
        }
    }
}
