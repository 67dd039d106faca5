/*
 * Forwards pointer enter, exit, down, up and click events from a PointerEventTrigger to this
 * GameObject's components that implement the matching handler interfaces. Callbacks are subscribed
 * in OnEnable and removed in OnDisable, and one filter gates all five kinds; with no filter, every
 * event passes.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ListenTargetPointerEvents : MonoBehaviour
{
    /// <summary>
    /// Subscription happens only in OnEnable, so assigning this while enabled takes effect only
    /// after the component is enabled again.
    /// </summary>
    public PointerEventTrigger target;
    public EventFilter filter;

    void OnEnable() {
        if (target != null) {
            target.onPointerEnter.AddListener(OnPointerEnter);
            target.onPointerExit.AddListener(OnPointerExit);
            target.onPointerDown.AddListener(OnPointerDown);
            target.onPointerUp.AddListener(OnPointerUp);
            target.onPointerClick.AddListener(OnPointerClick);
        }
    }

    void OnDisable() {
        if (target != null) {
            target.onPointerEnter.RemoveListener(OnPointerEnter);
            target.onPointerExit.RemoveListener(OnPointerExit);
            target.onPointerDown.RemoveListener(OnPointerDown);
            target.onPointerUp.RemoveListener(OnPointerUp);
            target.onPointerClick.RemoveListener(OnPointerClick);
        }
    }

    void OnPointerEnter(PointerEventData evt) {
        if (filter != null && !filter.AcceptEvent(evt))
            return;

        // GetComponents runs on each event, and every handler it returns is called in that order
        // with the same event data object.
        IPointerEnterHandler[] handlers = GetComponents<IPointerEnterHandler>();
        foreach (IPointerEnterHandler handler in handlers) {
            // Non-Behaviour implementers are always called, while disabled Behaviours are skipped,
            // so disabling a handler component mutes it without touching any subscription.
            if (!(handler is Behaviour) || ((Behaviour) handler).enabled)
                handler.OnPointerEnter(evt);
        }
    }
    /// <summary>
    /// Exit uses the same filter as enter, so there is no way here to filter one pointer event kind
    /// differently from another.
    /// </summary>
    void OnPointerExit(PointerEventData evt) {
        if (filter != null && !filter.AcceptEvent(evt))
            return;

        IPointerExitHandler[] handlers = GetComponents<IPointerExitHandler>();
        foreach (IPointerExitHandler handler in handlers) {
            if (!(handler is Behaviour) || ((Behaviour) handler).enabled)
                handler.OnPointerExit(evt);
        }
    }
    void OnPointerDown(PointerEventData evt) {
        if (filter != null && !filter.AcceptEvent(evt))
            return;

        IPointerDownHandler[] handlers = GetComponents<IPointerDownHandler>();
        foreach (IPointerDownHandler handler in handlers) {
            if (!(handler is Behaviour) || ((Behaviour) handler).enabled)
                handler.OnPointerDown(evt);
        }
    }
    void OnPointerUp(PointerEventData evt) {
        if (filter != null && !filter.AcceptEvent(evt))
            return;

        IPointerUpHandler[] handlers = GetComponents<IPointerUpHandler>();
        foreach (IPointerUpHandler handler in handlers) {
            if (!(handler is Behaviour) || ((Behaviour) handler).enabled)
                handler.OnPointerUp(evt);
        }
    }
    void OnPointerClick(PointerEventData evt) {
        if (filter != null && !filter.AcceptEvent(evt))
            return;

        IPointerClickHandler[] handlers = GetComponents<IPointerClickHandler>();
        foreach (IPointerClickHandler handler in handlers) {
            if (!(handler is Behaviour) || ((Behaviour) handler).enabled)
                handler.OnPointerClick(evt);
        }
    }
}
