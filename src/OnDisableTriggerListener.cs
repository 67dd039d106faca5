using UnityEngine;
using UnityEngine.Events;

[ExecuteInEditMode]
public class OnDisableTriggerListener : MonoBehaviour
{
    [Header("Target")]
    [SerializeField] private OnDisableTrigger target;
    private OnDisableTrigger registeredTarget;

    [Header("Events")]
    public UnityEvent onDisable = new UnityEvent();

    public OnDisableTrigger Target {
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
            target.onDisable.AddListener(OnOnDisable);
            registeredTarget = target;

            if (!target.isActiveAndEnabled) {
                OnOnDisable();
            }
        }
    }

    void StopListening() {
        if (registeredTarget != null) {
            registeredTarget.onDisable.RemoveListener(OnOnDisable);
            registeredTarget = null;
        }
    }

    public void OnOnDisable() {
        onDisable.Invoke();
    }
}
