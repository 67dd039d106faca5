/*
 * Sets a Text's font size from its own rect height times ratio on every frame, in edit mode as
 * well.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
[ExecuteInEditMode]
public class AutoFontSize : MonoBehaviour {
    public float ratio;

    private RectTransform rt;
    private Text text;

    private void Awake() {
        rt = transform as RectTransform;
        text = GetComponent<Text>();
    }

    private void Update() {
        if (text != null) {
            // The best-fit maximum is set to the same value. For example, a height of 50 with
            // ratio 0.6 gives 30.
            text.resizeTextMaxSize = text.fontSize = Mathf.RoundToInt(rt.rect.height * ratio);
        }
    }
}
