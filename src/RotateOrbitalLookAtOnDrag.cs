/*
 * Turns an OrbitalLookAt while the pointer drags this object. Dragging up lowers Pitch and
 * dragging right raises Yaw, each scaled by its factor.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class RotateOrbitalLookAtOnDrag : MonoBehaviour,
    IBeginDragHandler, IDragHandler, IEndDragHandler {
    public OrbitalLookAt target;
    /// <summary>
    /// Optional; when set, its AcceptEvent decides which drag events count.
    /// </summary>
    public EventFilter eventFilter;

    private bool dragging;

    public float pitchFactor = 1.0f;
    public float yawFactor = 1.0f;

    public void OnBeginDrag(PointerEventData evt) {
        dragging = true;
    }

    public void OnDrag(PointerEventData evt) {
        if (dragging && target != null &&
            (eventFilter == null || eventFilter.AcceptEvent(evt))) {

            target.Pitch -= pitchFactor * evt.delta.y;
            target.Yaw += yawFactor * evt.delta.x;
        }
    }

    public void OnEndDrag(PointerEventData evt) {
        dragging = false;
    }
}
