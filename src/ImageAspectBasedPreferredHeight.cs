/*
 * Gives the Image a preferred height, and optionally a min height, that keeps its sprite's aspect
 * at the element's current width. The override sprite is used when set. Start runs the calculation
 * once before the first layout pass.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
[RequireComponent(typeof(Image))]
public class ImageAspectBasedPreferredHeight : MonoBehaviour, ILayoutElement {
    public bool applyToMinHeight;

    float height = -1;

    public float flexibleHeight => -1;

    public float flexibleWidth => -1;

    public int layoutPriority => 1;

    public float minHeight => applyToMinHeight ? height : -1;

    public float minWidth => -1;

    public float preferredHeight => height;

    public float preferredWidth => -1;

    private void Start() {
        CalculateLayoutInputVertical();
    }

    public void CalculateLayoutInputHorizontal() {
        // nothing needed for this one
    }

    public void CalculateLayoutInputVertical() {
        // Resetting first means a disabled component or a missing sprite reports -1, which layout
        // ignores.
        height = -1;

        if (!enabled) {
            return;
        }

        Image image = GetComponent<Image>();
        Sprite sprite = image.overrideSprite != null ? image.overrideSprite : image.sprite;

        if (sprite == null) {
            return;
        }

        Rect r = sprite.rect;
        // Example: a 200x100 sprite on a 300-wide rect gives 0.5 and a height of 150; the max with
        // 1 avoids a division by zero for a zero-width sprite.
        float spriteAspectHeight = r.height/Mathf.Max(1, r.width);
        RectTransform rtrans = transform as RectTransform;
        Rect transformRect = rtrans.rect;

        height = transformRect.width*spriteAspectHeight;
    }
}
