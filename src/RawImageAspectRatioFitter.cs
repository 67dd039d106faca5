using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Modifies an AspectRatioFitter based on a target aspect ratio defined by the UV rect and texture.
/// </summary>
[ExecuteInEditMode]
[RequireComponent(typeof(RawImage), typeof(AspectRatioFitter))]
public class RawImageAspectRatioFitter : MonoBehaviour {

    private RawImage image;
    private AspectRatioFitter fitter;

    /// <summary>
    /// -1 can never equal an Abs result, so the first frame with a texture always writes the
    /// fitter.
    /// </summary>
    private float lastAspect = -1;

    private void Awake() {
        image = GetComponentInChildren<RawImage>();
        fitter = GetComponent<AspectRatioFitter>();
    }

    private void Update() {
        // Calculate aspect ratio
        Texture texture = image.texture;
        Rect uvRect = image.uvRect;
        if (texture != null) {
            float width = uvRect.width * texture.width;
            float height = uvRect.height * texture.height;
            // Abs keeps the ratio positive when the UV rect is flipped to a negative width or
            // height. The fitter is written only when the value changes.
            float aspect = Mathf.Abs(width / height);
            if (aspect != lastAspect) {
                fitter.aspectRatio = aspect;
                lastAspect = aspect;
            }
        }
    }
}
