/*
 * Ties a Slider to a ScrollRect's normalized position on one axis. When the content fits, both are
 * pinned to the start, which is the top for vertical and the left for horizontal. Otherwise, a
 * slider moved since the last frame drives the scroll, and an unmoved slider follows the scroll.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(ScrollRect))]
public class UseScrollSlider : MonoBehaviour {
    public Slider slider;
    public bool vertical = true;

    private RectTransform rt;
    private ScrollRect scrollRect;

    /// <summary>
    /// NaN never equals a value, so the first active frame pushes the slider position into the
    /// scroll rect.
    /// </summary>
    private float lastValue = float.NaN;

    private void Start() {
        rt = (RectTransform) transform;
        scrollRect = GetComponent<ScrollRect>();
    }

    private void Update() {
        var activate = false;

        var contentRect = scrollRect.content.rect;

        if (vertical) {
            if (rt.rect.height < contentRect.height) {
                activate = true;
            } else {
                scrollRect.verticalNormalizedPosition = 
                    slider.normalizedValue = 1.0f;
            }
        } else {
            if (rt.rect.width < contentRect.width) {
                activate = true;
            } else {
                scrollRect.horizontalNormalizedPosition = 
                    slider.normalizedValue = 0.0f;
            }
        }

        if (activate && slider.gameObject.activeInHierarchy) {
            // A value that differs from last frame's is treated as a slider move and drives the
            // scroll.
            if (slider.normalizedValue != lastValue) {
                if (vertical) {
                    scrollRect.verticalNormalizedPosition = slider.normalizedValue;
                } else {
                    scrollRect.horizontalNormalizedPosition = slider.normalizedValue;
                }
            } else {
                slider.normalizedValue = vertical ?
                    scrollRect.verticalNormalizedPosition :
                    scrollRect.horizontalNormalizedPosition;
            }

            lastValue = slider.normalizedValue;
        }
    }
}
