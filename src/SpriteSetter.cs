using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Simple MonoBehaviour that can set a list of Images with the texture from an array of sprites.
/// </summary>
public class SpriteSetter : MonoBehaviour {
    public List<Image> targets = new List<Image>();
    public List<Sprite> sprites = new List<Sprite>();

    public void ApplySprite(int index) {
        // An out-of-range index is ignored and leaves every image as it is.
        if (index < 0 || index >= sprites.Count) {
            return;
        }

        // Every target gets the same sprite.
        for (int i = targets.Count - 1; i >= 0; i--) {
            targets[i].sprite = sprites[index];
        }
    }
}
