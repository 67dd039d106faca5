using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Simple MonoBehaviour that goes to the previous screen when the attached button is clicked on.
/// </summary>
[RequireComponent(typeof(Button))]
public class BackOnClick : MonoBehaviour {

    private UiNavigator navigator;
    private Button button;

    public void Start() {
        // The nearest UiNavigator among the ancestors is looked up once. If there is none, clicks
        // do nothing.
        navigator = GetComponentInParent<UiNavigator>();
        button = GetComponent<Button>();
        button.onClick.AddListener(Back);
    }

    private void Back() {
        if (navigator != null) {
            navigator.Back();
        }
    }

    private void OnDestroy() {
        button.onClick.RemoveListener(Back);
    }
}
