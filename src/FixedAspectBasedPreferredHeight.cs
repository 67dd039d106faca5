/*
 * Reports to the UI layout system a preferred height equal to the rect's width divided by aspect,
 * and optionally the same value as minimum height. The height is recomputed once at Start and
 * whenever the layout system calls CalculateLayoutInputVertical. Every other size property returns
 * -1, so the layout system leaves it unset.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class FixedAspectBasedPreferredHeight : MonoBehaviour, ILayoutElement {
    public bool applyToMinHeight;
    public float aspect = 1.0f;

    /// <summary>
    /// A value of -1 means no height is reported: the component is disabled, the aspect is zero or
    /// infinite, or nothing has been computed yet.
    /// </summary>
    private float height = -1.0f;

    public float flexibleHeight {
        get {
            return -1.0f;
        }
    }

    public float flexibleWidth {
        get {
            return -1.0f;
        }
    }

    public int layoutPriority {
        get {
            // Priority 1 outranks layout elements that keep the default priority 0 on the same
            // object.
            return 1;
        }
    }

    public float minHeight {
        get {
            return applyToMinHeight ? height : -1.0f;
        }
    }
    
    public float minWidth {
        get {
            return -1.0f;
        }
    }

    public float preferredHeight {
        get {
            return height;
        }
    }

    public float preferredWidth {
        get {
            return -1.0f;
        }
    }

    private void OnValidate() {
        // Negative aspects become 0, which then makes the reported height -1.
        if (aspect < 0.0f) {
            aspect = 0.0f;
        }
    }

    private void Start() {
        CalculateLayoutInputVertical();
    }

    public void CalculateLayoutInputHorizontal() {
        // Does nothing
    }

    public void CalculateLayoutInputVertical() {
        if (!enabled) {
            height = -1.0f;
            return;
        }

        if (aspect <= 0.0f || aspect == float.PositiveInfinity) {
            height = -1.0f;
            return;
        }

        var rt = (RectTransform) transform;
        // For example, width 300 with aspect 1.5 gives a height of 200.
        height = rt.rect.width / aspect;
    }
}
