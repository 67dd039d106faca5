using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Forwards the vertical scroll delta, multiplied by factor, as a float event.
/// </summary>
public class ScrollAxisTrigger : MonoBehaviour, IScrollHandler 
{
    //La factor a appliker sur le delta de la souris
    //négatif : inverse les input
    public float factor = 1f;
    public FloatEvent onScroll = new FloatEvent();

    public void OnScroll(PointerEventData evt)
    {
        float total = factor;
        onScroll.Invoke(total * evt.scrollDelta.y);
    }

}
