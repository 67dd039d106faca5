/*
 * Forwards EventSystem clicks to onPointerClick, subject to an optional filter. It can also drop a
 * click when its press turned into a drag.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class PointerClickTrigger : MonoBehaviour, IPointerDownHandler, IPointerClickHandler, IDragHandler
{
  [Header("Filter")]

    public EventFilter filter;

  // -- Events --
  [Header("Events")]

    public PointerEvent onPointerClick;

  public bool ignoreIfDragged = true;

  private bool dragged;

    // == Methods ==

    public void OnPointerDown(PointerEventData eventData)
    {
        // Each press clears the flag, so a drag suppresses only the click that ends the same
        // press.
        this.dragged = false;
    }

    public void OnDrag(PointerEventData eventData)
    {
        this.dragged = true;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
    if ((dragged && ignoreIfDragged) || (filter != null && !filter.AcceptEvent(eventData)))
    {
      return;
    }

    onPointerClick.Invoke(eventData);
    }
}
