/*
 * Moves UI selection with the Tab key each frame, forward without Shift and backward with either
 * Shift key, using the navigation neighbours of the currently selected Selectable.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Pulp {
    /// <summary>
    /// MonoBehaviourSingleton that makes an application respond to the tab key when internal controls are focused.
    /// </summary>
    public class TabNavigationSupport : DefaultableBehaviour<TabNavigationSupport> {
        private void Update() {
            if (Input.GetKeyDown(KeyCode.Tab)) {
                var eventSystem = EventSystem.current;
                var input = eventSystem.currentSelectedGameObject;
                // With nothing selected there is no starting point, so the key press is ignored.
                if (input == null) {
                    return;
                }

                var selectable = input.GetComponent<Selectable>();
                Selectable output;
                if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift)) {
                    // Backward tries the left neighbour first and falls back to the one above;
                    // forward mirrors this with right, then down.
                    output = selectable.FindSelectableOnLeft() ?? selectable.FindSelectableOnUp();
                }
                else {
                    output = selectable.FindSelectableOnRight() ?? selectable.FindSelectableOnDown();
                }

                if (output != null) {
                    var inputField = output.GetComponent<InputField>();
                    if (inputField != null) {
                        // A synthetic pointer click activates editing on the target InputField
                        // before it becomes the selected object.
                        inputField.OnPointerClick(new PointerEventData(eventSystem));
                    }

                    eventSystem.SetSelectedGameObject(output.gameObject, new BaseEventData(eventSystem));
                }
            }
        }
    }
}
