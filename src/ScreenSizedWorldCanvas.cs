using UnityEngine;

/// <summary>
/// This class will keep any world canvas please screen resolution, regardless the actual screen size.
/// <para> This way you can trust that there will be no stretching in any resolution.
/// </summary>
[ExecuteInEditMode]
[RequireComponent(typeof(Canvas))]
public class ScreenSizedWorldCanvas : MonoBehaviour {

    private RectTransform rt;

    private void Awake() {
        rt = (RectTransform)transform;
    }

    private void Update() {
        Vector2 size = new Vector2(Screen.width, Screen.height);
        // With both anchors at zero, sizeDelta is the absolute size: one canvas unit per screen
        // pixel, reapplied every frame.
        rt.anchorMin = rt.anchorMax = Vector2.zero;
        rt.sizeDelta = size;
    }
}
