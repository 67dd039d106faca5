/*
 * Gives the Image a preferred width, and optionally a min width, that matches its sprite's aspect
 * at the height LayoutUtils expects from the parent layout, rounded to whole units.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
[RequireComponent(typeof(Image))]
public class ImageAspectBasedPreferredWidth : MonoBehaviour, ILayoutElement {
    public bool applyToMinWidth;
    float width = -1;

    public float flexibleHeight => -1;

    public float flexibleWidth => -1;

    public int layoutPriority => 1;

    public float minHeight => -1;

    public float minWidth => applyToMinWidth ? width : -1;

    public float preferredHeight => -1;

    public float preferredWidth => width;
    
    private void Start() {
    }

    void OnRectTransformDimensionsChange() {
    }

    /// <summary>
    /// Queues the nearest ICanvasElement on this object or an ancestor for a layout rebuild.
    /// </summary>
    void RegisterForLayoutRebuild() {
        ICanvasElement parent = GetComponentInParent(typeof(ICanvasElement)) as ICanvasElement;

        if(parent != null) {
            CanvasUpdateRegistry.RegisterCanvasElementForLayoutRebuild(parent);
        }
    }

    public void CalculateLayoutInputHorizontal() {
        width = -1;

        // Unity's overloaded equality makes this == null true for a destroyed component, so a
        // destroyed or disabled one reports -1.
        if(this == null || !enabled) {
            return;
        }

        Image image = GetComponent<Image>();
        Sprite sprite = image.overrideSprite != null ? image.overrideSprite : image.sprite;

        if(sprite == null) {
            return;
        }

        Rect r = sprite.rect;
        // Example: a 300x100 sprite gives 3, so an evaluated height of 40.3 gives 120.9, rounded
        // to 121.
        float spriteAspectWidth = r.width/Mathf.Max(1, r.height);

        width = Mathf.Round(spriteAspectWidth * LayoutUtils.EvaluateHeightOf(transform as RectTransform));
    }

    public void CalculateLayoutInputVertical() {
        // nothing needed for this one
    }
}
