/*
 * Every frame, copies the width-to-height ratio of the Image's override sprite, or else its
 * sprite, into the AspectRatioFitter; with no sprite the ratio stays unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
[RequireComponent(typeof(Image), typeof(AspectRatioFitter))]
public class ImageAspectRatioFitter : MonoBehaviour {
    private Image image;
    private AspectRatioFitter fitter;

    private void Awake() {
        image = GetComponent<Image>();
        fitter = GetComponent<AspectRatioFitter>();
    }

    private void Update() {
        Sprite sprite = image.overrideSprite != null ? image.overrideSprite : image.sprite;

        if (sprite != null) {
            Rect r = sprite.rect;
            fitter.aspectRatio = r.width/r.height;
        }
    }
}
