/*
 * Copies another Image's sprite onto this object's Image on every frame, in edit mode too; with no
 * source the sprite stays as it is.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
[RequireComponent(typeof(Image))]
public class CopyImageSprite : MonoBehaviour {
    public Image source;

    private Image target;

    private void Awake() {
        target = GetComponent<Image>();
    }

    private void Update() {
        if (source == null) {
            return;
        }

        target.sprite = source.sprite;
    }
}
