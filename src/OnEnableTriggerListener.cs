using UnityEngine;
using UnityEngine.Events;

[ExecuteInEditMode]
public class OnEnableTriggerListener : MonoBehaviour
{
    [Header("Target")]
    [SerializeField] private OnEnableTrigger target;
    private OnEnableTrigger registeredTarget;

    [Header("Events")]
    public UnityEvent onEnable = new UnityEvent();

    public OnEnableTrigger Target {
        get { return target; }
        set {
            if (value == target)
                return;

            target = value;
            if (isActiveAndEnabled)
                StartListening();
        }
    }

#if UNITY_EDITOR
    void OnValidate()
    {
        // Just to give a checkbox in the inspector
    }
#endif

    void OnEnable() {
        StartListening();
    }

    void OnDisable() {
        StopListening();
    }

    void StartListening() {
        StopListening();

        if (target != null) {
            target.onEnable.AddListener(OnOnEnable);
            registeredTarget = target;

            if (target.isActiveAndEnabled) {
                OnOnEnable();
            }
        }
    }

    void StopListening() {
        if (registeredTarget != null) {
            registeredTarget.onEnable.RemoveListener(OnOnEnable);
            registeredTarget = null;
        }
    }

    public void OnOnEnable() {
        onEnable.Invoke();
    }
}
