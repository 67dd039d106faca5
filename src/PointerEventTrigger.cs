/*
 * Forwards the five basic EventSystem pointer callbacks to matching inspector events, each gated
 * by the optional filter. Clicks get an extra check. With ignoreClickIfDragged set, a click whose
 * release point lies at least MIN_DRAG_DISTANCE pixels from its press point is dropped before the
 * filter is asked.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class PointerEventTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
{
    public const float MIN_DRAG_DISTANCE = 5f;

    [Header("Filter")]

    public EventFilter filter;

    // -- Events --
    [Header("Events")]

    public PointerEvent onPointerEnter;
    public PointerEvent onPointerExit;
    public PointerEvent onPointerDown;
    public PointerEvent onPointerUp;
    public PointerEvent onPointerClick;

    public bool ignoreClickIfDragged = true;

    //======================================================

    public void OnPointerEnter(PointerEventData eventData)
    {
    if (filter != null && !filter.AcceptEvent(eventData))
    {
      return;
    }

    onPointerEnter.Invoke(eventData);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
    if (filter != null && !filter.AcceptEvent(eventData))
    {
      return;
    }

    onPointerExit.Invoke(eventData);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
    if (filter != null && !filter.AcceptEvent(eventData))
    {
      return;
    }

    onPointerDown.Invoke(eventData);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
    if (filter != null && !filter.AcceptEvent(eventData))
    {
      return;
    }

    onPointerUp.Invoke(eventData);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (this.ignoreClickIfDragged)
        {
            // This is the straight-line distance from press to release. A move of (3,4) gives 5,
            // which reaches the limit and drops the click; (3,3) gives about 4.24 and passes. A
            // drag that returns near its start still counts as a click.
            if ((eventData.position - eventData.pressPosition).magnitude >= MIN_DRAG_DISTANCE)
            {
                return;
            }
        }

    if (filter != null && !filter.AcceptEvent(eventData))
    {
      return;
    }

    onPointerClick.Invoke(eventData);
    }
}
