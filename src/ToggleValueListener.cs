using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ToggleValueListener : MonoBehaviour
{
    [SerializeField] private Toggle toggle;
    private Toggle registeredToggle;

    public UnityEvent onChecked = new UnityEvent();
    public UnityEvent onUnchecked = new UnityEvent();

    public Toggle Toggle {
        get { return toggle; }
        set {
            if (value != toggle) {
                toggle = value;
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
        if (toggle == registeredToggle)
            return;

        StopListening();

        if (toggle != null) {
            toggle.onValueChanged.AddListener(OnToggleValueChanged);
            registeredToggle = toggle;
            OnToggleValueChanged(toggle.isOn);
        }
    }

    void StopListening() {
        if (registeredToggle != null) {
            registeredToggle.onValueChanged.RemoveListener(OnToggleValueChanged);
            registeredToggle = null;
        }
    }

    void OnToggleValueChanged(bool value)
    {
        if (value)
            onChecked.Invoke();
        else
            onUnchecked.Invoke();
    }
}
