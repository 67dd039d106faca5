using UnityEngine;
using UnityEngine.Events;

public class ActionTriggerListener : MonoBehaviour
{
    [Header("Target")]
    [SerializeField] private ActionTrigger target;
    private ActionTrigger registeredTarget;

    [Header("Events")]
    public UnityEvent onInvoke = new UnityEvent();

    public ActionTrigger Target {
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
        if (target == registeredTarget)
            return;

        StopListening();

        if (target != null) {
            target.onInvoke.AddListener(OnInvoke);
            registeredTarget = target;
        }
    }

    void StopListening() {
        if (registeredTarget != null) {
            registeredTarget.onInvoke.RemoveListener(OnInvoke);
            registeredTarget = null;
        }
    }

    void OnInvoke()
    {
        onInvoke.Invoke();
    }
}
