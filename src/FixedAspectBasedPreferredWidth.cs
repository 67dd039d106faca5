/*
 * Supplies a preferred width equal to a fixed aspect times the height that LayoutUtils expects
 * this element to get from its parent layout, and optionally the same value as min width. Every
 * other layout value is -1, so the layout system takes those from other layout elements.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class FixedAspectBasedPreferredWidth : MonoBehaviour, ILayoutElement {
    public bool applyToMinWidth;
    public float aspect = 1f;

    float width = -1f;

    public float flexibleHeight => -1;

    public float flexibleWidth => -1;

    public int layoutPriority => 1;

    public float minHeight => -1;

    public float minWidth => applyToMinWidth ? width : -1;

    public float preferredHeight => -1;

    public float preferredWidth => width;

    void OnValidate() {
        if (aspect < 0) {
            aspect = 0;
        }
    }

    private void Start() {
        CalculateLayoutInputHorizontal();
    }

    public void CalculateLayoutInputHorizontal() {
        if (!enabled) {
            width = -1;
            return;
        }

        // Example: an aspect of 1.5 and an evaluated height of 40 give a width of 60.
        width = aspect*LayoutUtils.EvaluateHeightOf(transform as RectTransform);
    }

    public void CalculateLayoutInputVertical() {
        // nothing needed
    }
}
