/*
 * Relays drag events from a DragEventTrigger to the drag handler components on this GameObject.
 * OnEnable subscribes the four callbacks and OnDisable removes them, so forwarding happens only
 * while this component is enabled. Each callback checks the global filter, then its own event's
 * filter, and only if both accept does it call the matching handlers.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ListenTargetDragEvents : MonoBehaviour
{
    [Header("Target")]
    public DragEventTrigger target;

    /// <summary>
    /// Applied before any per-event filter; left null, it lets every event through.
    /// </summary>
    [Header("Global filter")]
    public EventFilter globalFilter;

    /// <summary>
    /// Each of these gates only its own event kind, after the global filter has passed; a null one
    /// accepts everything.
    /// </summary>
    [Header("Specific filters")]
    public EventFilter beginDragFilter;
    public EventFilter dragFilter;
    public EventFilter endDragFilter;
    public EventFilter initializePotentialDragFilter;

    /// <summary>
    /// The target must be set before enabling; with a null target nothing is registered and no
    /// events arrive.
    /// </summary>
    void OnEnable() {
        if (target != null) {
            target.onBeginDrag.AddListener(OnBeginDrag);
            target.onDrag.AddListener(OnDrag);
            target.onEndDrag.AddListener(OnEndDrag);
            target.onInitializePotentialDrag.AddListener(OnInitializePotentialDrag);
        }
    }

    void OnDisable() {
        if (target != null) {
            target.onBeginDrag.RemoveListener(OnBeginDrag);
            target.onDrag.RemoveListener(OnDrag);
            target.onEndDrag.RemoveListener(OnEndDrag);
            target.onInitializePotentialDrag.RemoveListener(OnInitializePotentialDrag);
        }
    }

    /// <summary>
    /// Both filters must accept. For example, a null global filter with a begin-drag filter that
    /// rejects the event returns before any handler is looked up.
    /// </summary>
    void OnBeginDrag(PointerEventData evt) {
        if (globalFilter != null && !globalFilter.AcceptEvent(evt))
            return;
        if (beginDragFilter != null && !beginDragFilter.AcceptEvent(evt))
            return;

        // Handlers are looked up on every event, so components added or removed later are picked
        // up without subscribing again.
        IBeginDragHandler[] handlers = GetComponents<IBeginDragHandler>();
        foreach (IBeginDragHandler handler in handlers) {
            // Components that are not Behaviours have no enabled flag and are always called;
            // disabled Behaviours are skipped.
            if (!(handler is Behaviour) || ((Behaviour) handler).enabled)
                handler.OnBeginDrag(evt);
        }
    }

    void OnDrag(PointerEventData evt) {
        if (globalFilter != null && !globalFilter.AcceptEvent(evt))
            return;
        if (dragFilter != null && !dragFilter.AcceptEvent(evt))
            return;

        IDragHandler[] handlers = GetComponents<IDragHandler>();
        foreach (IDragHandler handler in handlers) {
            if (!(handler is Behaviour) || ((Behaviour) handler).enabled)
                handler.OnDrag(evt);
        }
    }
    void OnEndDrag(PointerEventData evt) {
        if (globalFilter != null && !globalFilter.AcceptEvent(evt))
            return;
        if (endDragFilter != null && !endDragFilter.AcceptEvent(evt))
            return;

        IEndDragHandler[] handlers = GetComponents<IEndDragHandler>();
        foreach (IEndDragHandler handler in handlers) {
            if (!(handler is Behaviour) || ((Behaviour) handler).enabled)
                handler.OnEndDrag(evt);
        }
    }
    void OnInitializePotentialDrag(PointerEventData evt) {
        if (globalFilter != null && !globalFilter.AcceptEvent(evt))
            return;
        if (initializePotentialDragFilter != null && !initializePotentialDragFilter.AcceptEvent(evt))
            return;

        IInitializePotentialDragHandler[] handlers = GetComponents<IInitializePotentialDragHandler>();
        foreach (IInitializePotentialDragHandler handler in handlers) {
            if (!(handler is Behaviour) || ((Behaviour) handler).enabled)
                handler.OnInitializePotentialDrag(evt);
        }
    }
}
