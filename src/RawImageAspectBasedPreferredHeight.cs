using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Sets the preferred height of a RawImage based on a target aspect ratio defined by the UV rect and texture.
/// </summary>
[ExecuteInEditMode]
[RequireComponent(typeof(RawImage))]
public class RawImageAspectBasedPreferredHeight : MonoBehaviour, ILayoutElement {

    public bool applyToMinHeight;
    /// <summary>
    /// A value of -1 tells the layout system there is no preference; it stays -1 while disabled or
    /// without a texture.
    /// </summary>
    private float height = -1;

    #region ILayoutElement implementation

    public float flexibleHeight { get { return -1; } }
    public float flexibleWidth { get { return -1; } }
    public int layoutPriority { get { return 1; } }
    public float minHeight { get { return applyToMinHeight ? height : -1; } }
    public float minWidth { get { return -1; } }
    public float preferredHeight { get { return height; } }
    public float preferredWidth { get { return -1; } }

    private void Start() {
        CalculateLayoutInputVertical();
    }

    public void CalculateLayoutInputHorizontal() {
        // Nothing to do here
    }

    /// <summary>
    /// The field is reset first, so every early return below leaves -1 and stale values are never
    /// reported.
    /// </summary>
    public void CalculateLayoutInputVertical() {
        this.height = -1;
        if (!enabled) {
            return;
        }

        RawImage image = GetComponent<RawImage>();
        Texture texture = image.texture;
        if (texture == null) {
            return;
        }

        // Calculate aspect ratio
        Rect uvRect = image.uvRect;
        float width = uvRect.width * texture.width;
        float height = uvRect.height * texture.height;
        // Max(1, width) keeps an empty UV rect from dividing by zero. For example, a full UV rect
        // on a 256x128 texture gives 0.5, so a rect 300 wide prefers a height of 150.
        float invAspect = height / Mathf.Max(1f, width);

        // Calculate ideal height according to current RectTransform width and UVs
        RectTransform rt = (RectTransform)transform;
        Rect rect = rt.rect;
        this.height = rect.width * invAspect;
    }

    #endregion
}
