/*
 * Reports the element's own resolved preferred width as its min width, so a layout group cannot
 * shrink it below that width.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
[RequireComponent(typeof(RectTransform))]
public class IncompressibleWidth : MonoBehaviour, ILayoutElement {

    private float width = -1;

    public float flexibleHeight => -1;

    public float flexibleWidth => -1;

    public int layoutPriority => 1;

    public float minHeight => -1;

    public float minWidth => width;

    public float preferredHeight => -1;

    public float preferredWidth => -1;

    public void CalculateLayoutInputHorizontal() {
        // The lookup includes this component, whose -1 preferredWidth is ignored; with no other
        // source the result is -1.
        width = LayoutUtility.GetLayoutProperty(transform as RectTransform, e => { return e.preferredWidth; }, -1);
    }

    public void CalculateLayoutInputVertical() {
        // nothing to calculate in here
    }
}
