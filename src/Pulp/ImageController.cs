/*
 * Wraps an Image so its sprite, override sprite, colour and alpha can be read and set through
 * properties and simple methods. Every access checks target first. With no target, the setters do
 * nothing and the getters return null, Color.clear or 0.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Pulp {
    public class ImageController : MonoBehaviour {
        public Image target;

        public Sprite Sprite {
            get {
                return target != null ? target.sprite : null;
            }
            set {
                if (target != null) {
                    target.sprite = value;
                }
            }
        }

        public Sprite OverrideSprite {
            get {
                return target != null ? target.overrideSprite : null;
            }
            set {
                if (target != null) {
                    target.overrideSprite = value;
                }
            }
        }

        public Color Color {
            get {
                return target != null ? target.color : Color.clear;
            }
            set {
                if (target != null) {
                    target.color = value;
                }
            }
        }

        public float Alpha {
            get {
                return target != null ? target.color.a : 0.0f;
            }
            set {
                if (target != null) {
                    // Rebuilds the colour so that only alpha changes and red, green and blue stay
                    // the same.
                    target.color = new Color(target.color.r, target.color.g, target.color.b, value);
                }
            }
        }

        /// <summary>
        /// The editor calls this when the component is added or reset; it fills target from the
        /// same object.
        /// </summary>
        private void Reset() {
            target = GetComponent<Image>();
        }

        public void SetNullSprite() {
            Sprite = null;
        }

        public void SetNullOverrideSprite() {
            OverrideSprite = null;
        }

        /// <summary>
        /// A null asset leaves the colour as it is.
        /// </summary>
        public void SetColor(ColorAsset asset) {
            if (asset != null) {
                Color = asset.Color;
            }
        }

		/// <summary>
		/// Copies from target into the given image, not the other way round; with no target the
		/// image is left untouched.
		/// </summary>
		public void ShareSprite(Image image) {
			if (target == null) {
				return;
			}
			image.sprite = target.sprite;
		}
    }
}
