/*
 * Moves this object along its own right, up and forward axes by a given distance, with negative
 * distances reversing direction, and can align it with the camera of a pointer event.
 */
using UnityEngine;
using UnityEngine.EventSystems;


public class OrientedMovable : MonoBehaviour 
{
    Transform t;
    void Awake()
    {
        t = gameObject.transform;
    }

    public void AlignWithInteractedView(PointerEventData evt)
    {
        // A null event or a null camera leaves the rotation unchanged; otherwise the object takes
        // the camera's rotation.
        Camera interactedCamera = evt != null ? RenderPanelRaycasterUtils.RaycastCamera(evt) : null;
        if (interactedCamera != null)
        {
            t.rotation = RenderPanelRaycasterUtils.RaycastCamera(evt).transform.rotation;
        }
    }

    public void MoveRight(float distance)
    {
        t.position += distance * t.right;
    }
    public void MoveLeft(float distance)
    {
        t.position -= distance * t.right;
    }
    public void MoveUp(float distance)
    {
        t.position += distance * t.up;
    }
    public void MoveDown(float distance)
    {
        t.position -= distance * t.up;
    }
    public void MoveForward(float distance)
    {
        t.position += distance * t.forward;
    }
    public void MoveBackward(float distance)
    {
        t.position -= distance * t.forward;
    }
}
