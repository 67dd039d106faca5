using UnityEngine;
using UnityEngine.Events;

public class ActiveStateListener : MonoBehaviour
{
    [Header("Target")]
    [SerializeField] private GameObjectStatusTrigger target;
    private GameObjectStatusTrigger registeredTarget;

    [Header("Events")]
    public UnityEvent onTargetEnabled = new UnityEvent();
    public UnityEvent onTargetDisabled = new UnityEvent();

    public GameObjectStatusTrigger Target {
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
            target.onEnable.AddListener(OnTargetEnabled);
            target.onDisable.AddListener(OnTargetDisabled);

            registeredTarget = target;

            if (target.isActiveAndEnabled) {
                OnTargetEnabled();
            }
            else {
                OnTargetDisabled();
            }
        }
    }

    void StopListening() {
        if (registeredTarget != null) {
            registeredTarget.onEnable.RemoveListener(OnTargetEnabled);
            registeredTarget.onDisable.RemoveListener(OnTargetDisabled);
            registeredTarget = null;
        }
    }

    public void OnTargetEnabled() {
        onTargetEnabled.Invoke();
    }

    public void OnTargetDisabled() {
        onTargetDisabled.Invoke();
    }
}
