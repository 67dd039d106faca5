using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
public class RectTransformFollowingCamera : MonoBehaviour {
    public RectTransform target;
    public float distance;

    private Transform t;
    private Camera cam;

    /// <summary>
    /// A reused buffer avoids an allocation every frame. GetWorldCorners needs exactly four slots.
    /// </summary>
    private Vector3[] corners = new Vector3[4];

    private void Awake() {
        t = transform;
        cam = GetComponent<Camera>();
    }

    /// <summary>
    /// LateUpdate runs after every Update, so the camera frames the target's position for this
    /// frame.
    /// </summary>
    private void LateUpdate() {
        Refresh();
    }

    public void Refresh() {
        if (target == null) {
            return;
        }

        // Retrieve the corners of the target rect transform
        Vector3[] corners = this.corners;
        target.GetWorldCorners(corners);
        
        // Calculate the world-space center of the canvas
        var center = corners[0];
        // The sum of the four corners times 0.25 gives their average, which is the center.
        for (int i = 3; i > 0; i--) {
            center += corners[i];
        }
        center *= 0.25f;

        // Match the camera's orientation to the target
        t.rotation = target.rotation;

        // Put the camera at the calculated center, pulled back 'distance' units along
        // the current forward vector (which was just set to match the target's orientation)
        t.position = center - distance * t.forward;

        // Calculate the aspect ratio of the bounds in the camera's local space
        Bounds bounds = new Bounds(Vector3.zero, Vector3.zero);
        // Starting the bounds at the origin only stretches z. The camera sits on the rect's center
        // line, so in x and y the corners are symmetric and max.y is half the rect height.
        for (int i = 3; i >= 0; i--) {
            bounds.Encapsulate(t.InverseTransformPoint(corners[i]));
        }
        Vector3 size = bounds.size;
        // For example, a rect 800 by 600 gives an aspect of 1.333 and an orthographicSize of 300.
        float aspect = size.x / size.y;

        // Adjust the camera parameters
        cam.orthographicSize = bounds.max.y;
        cam.aspect = aspect;
    }
}
