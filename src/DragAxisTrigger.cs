/*
 * Reports each drag's movement along one screen axis through onDrag, converted from pixels by
 * pixelsPerUnit, skipping events the optional filter rejects.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DragAxisTrigger : MonoBehaviour, IDragHandler
{
	public enum Axis {X, Y};

	public Axis axis = Axis.X;
    public EventFilter eventFilter;
    public float pixelsPerUnit = 100f;
    public FloatEvent onDrag = new FloatEvent();

    public void OnDrag (PointerEventData evt)
    {
        if (eventFilter != null && !eventFilter.AcceptEvent(evt))
            return;
        
        float delta = 0f;
        switch (axis)
        {
            case Axis.X:
                delta = evt.delta.x;
                break;
            case Axis.Y:
                delta = evt.delta.y;
                break;
        }

        // Steps with no movement on the chosen axis are not reported; delta.x 250 at 100 pixels
        // per unit reports 2.5.
        if (Mathf.Abs(delta) > Mathf.Epsilon)
        {
            onDrag.Invoke(delta / pixelsPerUnit);
        }
    }
}
