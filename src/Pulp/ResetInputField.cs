/*
 * Clears the InputField on the same object when Reset is called, fetching the field the first time
 * it is needed and caching it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Pulp {
    [RequireComponent(typeof(InputField))]
    public class ResetInputField : MonoBehaviour {
        private InputField inputField;

        private InputField InputField {
            get {
                if (inputField == null) {
                    inputField = GetComponent<InputField>();
                }
                return inputField;
            }
        }

        public void Reset() {
            InputField.text = string.Empty;
        }
    }
}
