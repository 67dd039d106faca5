/*
 * Forwards EventSystem pointer-up events to onPointerUp unless an assigned filter rejects them;
 * with no filter, every event passes.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class PointerUpTrigger : MonoBehaviour, IPointerUpHandler
{
  [Header("Filter")]

    public EventFilter filter;

  // -- Events --
  [Header("Events")]

    public PointerEvent onPointerUp;

    //======================================================

    public void OnPointerUp(PointerEventData eventData)
    {
    if (filter != null && !filter.AcceptEvent(eventData))
    {
      return;
    }

    onPointerUp.Invoke(eventData);
    }
}
