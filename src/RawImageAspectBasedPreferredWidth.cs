using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Sets the preferred width of a RawImage based on a target aspect ratio defined by the UV rect and texture.
/// </summary>
[ExecuteInEditMode]
[RequireComponent(typeof(RawImage))]
public class RawImageAspectBasedPreferredWidth : MonoBehaviour, ILayoutElement {

    public bool applyToMinWidth;
    /// <summary>
    /// A value of -1 tells the layout system there is no preference; it stays -1 while disabled or
    /// without a texture.
    /// </summary>
    private float width = -1;

    #region ILayoutElement implementation

    public float flexibleHeight { get { return -1; } }
    public float flexibleWidth { get { return -1; } }
    public int layoutPriority { get { return 1; } }
    public float minHeight { get { return -1; } }
    public float minWidth { get { return applyToMinWidth ? width : -1; } }
    public float preferredHeight { get { return -1; } }
    public float preferredWidth { get { return width; } }

    private void Start() {
        CalculateLayoutInputHorizontal();
    }

    public void CalculateLayoutInputHorizontal() {
        // The field is reset first, so every early return below leaves -1.
        this.width = -1;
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
        // Max(1, height) avoids dividing by zero. For example, a full UV rect on a 256x128 texture
        // gives 2, so a rect 100 tall prefers a width of 200.
        float invAspect = width / Mathf.Max(1f, height);

        // Calculate ideal width according to current RectTransform height and UVs
        this.width = invAspect * LayoutUtils.EvaluateHeightOf((RectTransform)transform);
    }

    public void CalculateLayoutInputVertical() {
        // Nothing to do here
    }

    #endregion
}
