/*
 * Exposes the X and Y of a RectTransform's anchored position as separate float properties, so each
 * axis can be read or set alone.
 */
using UnityEngine;

namespace Pulp {

    /// <summary>
    /// Simple MonoBehaviour that expose a coordinate of the attached RectTransform anchored position.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class RectTransformAnchoredPosition : MonoBehaviour {

        private RectTransform rt;
        /// <summary>
        /// Looked up on first use, so the properties work even before Awake or Start has run.
        /// </summary>
        private RectTransform Rt {
            get {
                if (rt == null) {
                    rt = GetComponent<RectTransform>();
                }
                return rt;
            }
        }

        public float X {
            get {
                return Rt.anchoredPosition.x;
            }
            set {
                // anchoredPosition returns a Vector2 copy, so a whole new vector is assigned that
                // keeps the other axis.
                Rt.anchoredPosition = new Vector2(value, Rt.anchoredPosition.y);
            }
        }

        public float Y {
            get {
                return Rt.anchoredPosition.y;
            }
            set {
                Rt.anchoredPosition = new Vector2(Rt.anchoredPosition.x, value);
            }
        }
    }
}
