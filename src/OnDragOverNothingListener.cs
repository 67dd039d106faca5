using UnityEngine;
using UnityEngine.Events;

public class OnDragOverNothingListener : MonoBehaviour
{
    [Header("Target")]
    [SerializeField] private OnDragOverNothingTrigger target;
    private OnDragOverNothingTrigger registeredTarget;

    [Header("Events")]
    public FloatEvent onDragX = new FloatEvent();
    public FloatEvent onDragY = new FloatEvent();
    public UnityEvent onBeginDrag = new UnityEvent();
    public UnityEvent onEndDrag = new UnityEvent();

    public OnDragOverNothingTrigger Target {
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
            target.onDragX.AddListener(OnDragX);
            target.onDragY.AddListener(OnDragY);
            target.onBeginDrag.AddListener(OnBeginDrag);
            target.onEndDrag.AddListener(OnEndDrag);
            registeredTarget = target;
        }
    }

    void StopListening() {
        if (registeredTarget != null) {
            registeredTarget.onDragX.RemoveListener(OnDragX);
            registeredTarget.onDragY.RemoveListener(OnDragY);
            registeredTarget.onBeginDrag.RemoveListener(OnBeginDrag);
            registeredTarget.onEndDrag.RemoveListener(OnEndDrag);
            registeredTarget = null;
        }
    }

    public void OnBeginDrag()
    {
        onBeginDrag.Invoke();
    }

    public void OnEndDrag()
    {
        onEndDrag.Invoke();
    }

    public void OnDragX(float dragValue)
    {
        onDragX.Invoke(dragValue);
    }

    public void OnDragY(float dragValue)
    {
        onDragY.Invoke(dragValue);
    }
}
