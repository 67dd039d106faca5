/*
 * Forwards EventSystem pointer-enter events to onPointerEnter unless an assigned filter rejects
 * them; with no filter, every event passes.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class PointerEnterTrigger : MonoBehaviour, IPointerEnterHandler
{
  [Header("Filter")]

    public EventFilter filter;

  // -- Events --
  [Header("Events")]

    public PointerEvent onPointerEnter;

    //======================================================

    public void OnPointerEnter(PointerEventData eventData)
    {
    if (filter != null && !filter.AcceptEvent(eventData))
    {
      return;
    }

    onPointerEnter.Invoke(eventData);
    }
}
