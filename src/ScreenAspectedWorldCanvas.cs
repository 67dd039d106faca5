using UnityEngine;

/// <summary>
/// This class will keep any world canvas please screen aspect, regardless the screen resolution.
/// <para> This way you can trust there will be no stretching in any resolution.
/// </summary>
[ExecuteInEditMode]
[RequireComponent(typeof(Canvas))]
public class ScreenAspectedWorldCanvas : MonoBehaviour {

    private RectTransform rt;

    private void Awake() {
        rt = (RectTransform)transform;
    }

    private void Update() {
        // The float Max forces float division and guards a zero height. For example, 1920x1080
        // gives 1.778, so a height of 600 becomes 1066.7 wide.
        float aspect = Screen.width / Mathf.Max(1f, Screen.height);
        float height = rt.rect.height;
        // With both anchors at zero, sizeDelta is the absolute size; the current height is kept
        // and only the width follows the screen.
        rt.anchorMin = rt.anchorMax = Vector2.zero;
        rt.sizeDelta = new Vector2(aspect * height, height);
    }
}
