/*
 * Reports the element's own resolved preferred height as its min height, so a layout group cannot
 * shrink it below that height.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
[RequireComponent(typeof(RectTransform))]
public class IncompressibleHeight : MonoBehaviour, ILayoutElement {
    private float height;

    public float flexibleHeight => -1;

    public float flexibleWidth => -1;

    public int layoutPriority => 1;

    public float minHeight => height;

    public float minWidth => -1;

    public float preferredHeight => -1;

    public float preferredWidth => -1;

    public void CalculateLayoutInputHorizontal() {
        //nothing to calculate in here
    }

    public void CalculateLayoutInputVertical() {
        // The lookup includes this component, whose -1 preferredHeight is ignored; with no other
        // source the result is -1.
        height = LayoutUtility.GetLayoutProperty(transform as RectTransform, e => { return e.preferredHeight; }, -1);
    }
}
