/*
 * Exposes the X and Y of a RectTransform's sizeDelta, the size beyond the distance between its
 * anchors, as separate float properties.
 */
using UnityEngine;

namespace Pulp {

    /// <summary>
    /// Simple MonoBehaviour that exposes some coordinates of the attached RectTransform size.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class RectTransformSizeDelta : MonoBehaviour {
        private RectTransform rt;

        private void Awake() {
            rt = GetComponent<RectTransform>();
        }

        public float X {
            get {
                return rt.sizeDelta.x;
            }
            set {
                // sizeDelta is returned as a copy, so the full vector is rebuilt with the
                // unchanged Y.
                rt.sizeDelta = new Vector2(value, rt.sizeDelta.y);
            }
        }

        public float Y {
            get {
                return rt.sizeDelta.y;
            }
            set {
                rt.sizeDelta = new Vector2(rt.sizeDelta.x, value);
            }
        }
    }
}
