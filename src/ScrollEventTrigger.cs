/*
 * Forwards EventSystem scroll events on this object to onScroll, skipping any that an assigned
 * filter rejects.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class ScrollEventTrigger : MonoBehaviour, IScrollHandler
{
  [Header("Filter")]

    public EventFilter filter;

  // -- Events --
  [Header("Events")]

    public PointerEvent onScroll;

    //======================================================

    public void OnScroll(PointerEventData eventData)
    {
    if (filter != null && !filter.AcceptEvent(eventData))
    {
      return;
    }

    onScroll.Invoke(eventData);
    }
}
