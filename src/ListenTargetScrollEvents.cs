/*
 * Passes scroll events from a ScrollEventTrigger, subscribed while this component is enabled, to
 * every enabled IScrollHandler on this GameObject, after an optional filter; a null filter accepts
 * all.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ListenTargetScrollEvents : MonoBehaviour
{
    public ScrollEventTrigger target;
    public EventFilter filter;

    void OnEnable() {
        if (target != null) {
            target.onScroll.AddListener(OnScroll);
        }
    }

    void OnDisable() {
        if (target != null) {
            target.onScroll.RemoveListener(OnScroll);
        }
    }

    void OnScroll(PointerEventData eventData) {
        if (filter != null && !filter.AcceptEvent(eventData))
            return;

        IScrollHandler[] handlers = GetComponents<IScrollHandler>();
        foreach (IScrollHandler handler in handlers) {
            // Non-Behaviour handlers are always called.
            if (!(handler is Behaviour) || ((Behaviour) handler).enabled)
                handler.OnScroll(eventData);
        }
    }
}
