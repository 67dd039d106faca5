using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ButtonClickListener : MonoBehaviour
{
    [SerializeField] private Button button;
    private Button registeredButton;

    public UnityEvent onButtonClicked = new UnityEvent();

    public Button Button {
        get { return button; }
        set {
            if (value != button) {
                button = value;
                if (isActiveAndEnabled)
                    StartListening();
            }
        }
    }

#if UNITY_EDITOR
    void OnValidate()
    {
        // Just to give a checkbox in the inspector
        if (Application.isPlaying && isActiveAndEnabled) {
            StartListening();
        }
    }
#endif

    void OnEnable() {
        StartListening();
    }

    void OnDisable() {
        StopListening();
    }

    void StartListening() {
        if (button == registeredButton)
            return;

        StopListening();

        if (button != null) {
            button.onClick.AddListener(OnButtonClicked);
            registeredButton = button;
        }
    }

    void StopListening() {
        if (registeredButton != null) {
            registeredButton.onClick.RemoveListener(OnButtonClicked);
            registeredButton = null;
        }
    }

    void OnButtonClicked() {
        onButtonClicked.Invoke();
    }
}
