/*
 * Forwards EventSystem pointer-down events to onPointerDown unless an assigned filter rejects
 * them; with no filter, every event passes.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class PointerDownTrigger : MonoBehaviour, IPointerDownHandler
{
  [Header("Filter")]

    public EventFilter filter;

  // -- Events --
  [Header("Events")]

    public PointerEvent onPointerDown;

    //======================================================

    public void OnPointerDown(PointerEventData eventData)
    {
    if (filter != null && !filter.AcceptEvent(eventData))
    {
      return;
    }

    onPointerDown.Invoke(eventData);
    }
}
