/*
 * Receives the callbacks Draggable sends: enter and exit as the hovered set changes, over on every
 * drag event, and at release OnDrop if IsDropAllowed agrees, else an exit.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public abstract class DropTarget : MonoBehaviour
{
    public abstract bool IsDropAllowed(Draggable dragged, PointerEventData eventData);

    public abstract void OnDraggingEnter(Draggable dragged, PointerEventData eventData);

    public abstract void OnDraggingExit(Draggable dragged, PointerEventData eventData);

    public abstract void OnDraggingOver(Draggable dragged, PointerEventData eventData);

    public abstract void OnDrop(Draggable dropped, PointerEventData eventData);
}
