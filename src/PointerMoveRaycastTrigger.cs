/*
 * While a pointer hovers this object, repeatedly raycasts the physics scene from that pointer and
 * reports each result through onPointerMove. OnPointerEnter starts a coroutine that captures the
 * raycaster, pointer id and position from the entry event. The coroutine casts once at once, then
 * casts again whenever the pointer's position changes. Exit and disable both stop the coroutine
 * through StopPointerInCoroutine.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class PointerMoveRaycastTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
  [Header("Parameters")]

    public EventFilter filter;

  public float maxDistance = float.PositiveInfinity;
  public LayerMask layers = ~0;
  public QueryTriggerInteraction triggerInteraction;

  // -- Events --
  [Header("Events")]

    public RaycastHitEvent onPointerMove = new RaycastHitEvent();

  private IEnumerator onPointerInCoroutine;

    //======================================================

    public void OnPointerEnter(PointerEventData eventData)
    {
    if (filter != null && !filter.AcceptEvent(eventData))
    {
      return;
    }

    StartCoroutine(onPointerInCoroutine = OnPointerIn(eventData));
    }

    public void OnPointerExit(PointerEventData eventData)
    {
    // Exit is not filtered, so any exit stops the updates.
    StopPointerInCoroutine();
    }

    private void OnDisable()
    {
    StopPointerInCoroutine();
  }

  private void StopPointerInCoroutine()
    {
    if (onPointerInCoroutine != null)
        {
      StopCoroutine(onPointerInCoroutine);
      // Clearing the handle makes any later stop a no-op.
      onPointerInCoroutine = null;
        }
    }

  private IEnumerator OnPointerIn(PointerEventData eventData)
    {
    BaseRaycaster raycaster = eventData.pointerCurrentRaycast.module;

        int pointerId = eventData.pointerId;
    Vector2 lastPosition = eventData.position;

        // The first cast happens on entry even without movement, so listeners get an initial
        // result.
        Raycast(raycaster, lastPosition);
        yield return null;

        while (true)
        {
      // Mouse ids are negative; a touch's id is its fingerId, so its touch is found by that id.
      Vector2 position = pointerId < 0 ? (Vector2)Input.mousePosition : lastPosition;
      foreach (Touch touch in Input.touches) if (touch.fingerId == pointerId) position = touch.position;

            // Frames without movement cast nothing and fire nothing.
            if (position != lastPosition)
            {
              lastPosition = position;

        Raycast(raycaster, position);
            }

            yield return null;
        }
    }

    private void Raycast(BaseRaycaster raycaster, Vector2 position)
    {
        RaycastHit hit;
    Ray ray = RenderPanelRaycasterUtils.ScreenPointToRay(raycaster, position);

        // Casts against every collider in the chosen layers, within maxDistance and following
        // triggerInteraction.
        if (Physics.Raycast(ray, out hit, maxDistance, layers, triggerInteraction))
        {
      onPointerMove.Invoke(hit);
        }
        else
        {
      // A miss is still reported, as a default RaycastHit whose collider is null, so listeners can
      // tell the pointer is over no surface.
      onPointerMove.Invoke(new RaycastHit());
        }
    }
}
