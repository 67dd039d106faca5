/*
 * Zooms an orthographic camera with the scroll wheel, keeping its size between minSize and
 * maxSize.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ChangeCameraOrthographicSizeOnScroll : MonoBehaviour, IScrollHandler {
    public Camera target;
    public float minSize = 1.0f;
    public float maxSize = 100.0f;
    public float speed = 1.0f;

	public void OnScroll(PointerEventData evt) {
        if (target != null) {
            // Scrolling up shrinks the size. For example, size 10, delta 1 and speed 2 give 8.
            target.orthographicSize = Mathf.Clamp(
                target.orthographicSize - evt.scrollDelta.y * speed,
                minSize, maxSize);
        }
    }
}
