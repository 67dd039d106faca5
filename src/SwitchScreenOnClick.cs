using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Simple MonoBehaviour that brings another UiScreen to the foreground when covering the attached button is clicked on.
/// </summary>
[RequireComponent(typeof(Button))]
public class SwitchScreenOnClick : MonoBehaviour {
    public UiScreen targetScreen;

    private UiNavigator navigator;
    private Button button;

    //$<summary>
    // Calls 'Switch' on click.
    //$</summary>
    public void Start() {
        // The navigator is found once among the ancestors. Without a navigator or a target screen,
        // clicks do nothing.
        navigator = GetComponentInParent<UiNavigator>();
        button = GetComponent<Button>();
        button.onClick.AddListener(Switch);
    }
    //$<summary>
    // Tries to switch to the target screen.
    //$</summary>
    private void Switch() {
        if (navigator != null && targetScreen != null) {
            // This is ignored with a warning if the navigator has no current screen yet.
            navigator.NavigateTo(targetScreen);
        }
    }

    private void OnDestroy() {
        button.onClick.RemoveListener(Switch);
    }
}
