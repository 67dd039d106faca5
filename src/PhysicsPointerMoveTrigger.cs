/*
 * Reports where the pointer hits this object's own collider while the pointer hovers the object.
 * OnPointerEnter records the raycaster that produced the hit, the pointer id and the position.
 * Update then follows that pointer each frame and, when its screen position changes, casts a ray
 * through the same raycaster against this collider alone, firing onPointerMove on a hit.
 * OnPointerExit clears the raycaster, which stops the tracking.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

[RequireComponent(typeof(Collider))]
public class PhysicsPointerMoveTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
  [Header("Filter")]

    public EventFilter filter;

  // -- Events --
  [Header("Events")]

    public RaycastHitEvent onPointerMove = new RaycastHitEvent();


  private Collider _collider;
  private BaseRaycaster currentRaycaster;
  private int pointerId;
  private Vector2 lastPosition;

  //======================================================

  private void Awake()
    {
    _collider = GetComponent<Collider>();
    }

  //======================================================

  public void OnPointerEnter(PointerEventData eventData)
    {
    // A rejected enter changes nothing, so any earlier tracking state stays as it was.
    if (filter != null && !filter.AcceptEvent(eventData))
    {
      return;
    }

    currentRaycaster = eventData.pointerCurrentRaycast.module;
    pointerId = eventData.pointerId;
    lastPosition = eventData.position;
    }

  public void OnPointerExit(PointerEventData eventData)
    {
    // Exit is not filtered, so any exit stops tracking.
    currentRaycaster = null;
    }

  private void Update()
    {
    BaseRaycaster raycaster = this.currentRaycaster;
    if (raycaster == null)
        {
        return;
        }

    // Mouse ids are negative; a touch's id is its fingerId, so its touch is found by that id.
    Vector2 position = pointerId < 0 ? (Vector2)Input.mousePosition : lastPosition;
    foreach (Touch touch in Input.touches) if (touch.fingerId == pointerId) position = touch.position;

    // Only a change of position casts a ray; the entry position itself is not reported, since
    // lastPosition starts equal to it.
    if (position != lastPosition)
        {
      lastPosition = position;

      RaycastHit hit;
      Ray ray = RenderPanelRaycasterUtils.ScreenPointToRay(raycaster, position);
            // This tests only this object's collider, and a miss fires no event.
            if (_collider.Raycast(ray, out hit, float.PositiveInfinity))
            {
        onPointerMove.Invoke(hit);
            }
        }
    }
}
