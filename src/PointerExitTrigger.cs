/*
 * Forwards EventSystem pointer-exit events to onPointerExit unless an assigned filter rejects
 * them; with no filter, every event passes.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class PointerExitTrigger : MonoBehaviour, IPointerExitHandler
{
  [Header("Filter")]

    public EventFilter filter;

  // -- Events --
  [Header("Events")]

    public PointerEvent onPointerExit;

    //======================================================

    public void OnPointerExit(PointerEventData eventData)
    {
    if (filter != null && !filter.AcceptEvent(eventData))
    {
      return;
    }

    onPointerExit.Invoke(eventData);
    }
}
