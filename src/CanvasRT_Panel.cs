/*
 * Forwards Unity UI pointer-down, pointer-up and drag events on this panel to CanvasRT_Manager and
 * registers itself as the active render panel each time it is enabled.
 */
using UnityEngine;
using UnityEngine.EventSystems;

using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
public class CanvasRT_Panel : MonoBehaviour, IPointerUpHandler, IPointerDownHandler, IDragHandler
{
    public Text resolTextDebug;

    [ReadOnly]
    public RectTransform rectTrans;

    [ReadOnly]
    public RawImage rawImage;

    public void OnEnable()
    {
        // A RawImage is also expected on this GameObject, although RequireComponent enforces only
        // the RectTransform.
        rectTrans = gameObject.GetComponent<RectTransform>();
        rawImage = gameObject.GetComponent<RawImage>();
        // Registering first makes CanvasRT_Render allocate the render texture and assign it to
        // rawImage, so the size shown next is that of the new texture.
        CanvasRT_Manager.instance.SetNewCanvas(this);

        resolTextDebug.text = rawImage.texture.width + " X " + rawImage.texture.height;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        CanvasRT_Manager.instance.OnPointerDown();
    }
    public void OnPointerUp(PointerEventData eventData)
    {
        CanvasRT_Manager.instance.OnPointerUp();
    }
    public void OnDrag(PointerEventData eventData)
    {
        CanvasRT_Manager.instance.OnDrag();
    }
}
