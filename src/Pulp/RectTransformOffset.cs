/*
 * Exposes the four components of a RectTransform's offsetMin and offsetMax, the lower-left and
 * upper-right edge distances from the anchors, as separate float properties. Each setter rebuilds
 * the whole vector because the property returns a copy.
 */
using UnityEngine;

namespace Pulp {

    /// <summary>
    /// Simple MonoBehaviour that expose points coordinates of the attached RectTransform offsets (padding).
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class RectTransformOffset : MonoBehaviour {

        private RectTransform rt;

        /// <summary>
        /// MinX, MinY and MaxY depend on this lookup having run; MaxX also looks the component up
        /// itself while the field is still null.
        /// </summary>
        private void Awake() {
            rt = GetComponent<RectTransform>();
        }

        #region MinValues

        public float MinX {
            get {
                return rt.offsetMin.x;
            }
            set {
                // Changing offsetMin.x moves only the left edge; the right edge stays where it is.
                rt.offsetMin = new Vector2(value, rt.offsetMin.y);
            }
        }

        public float MinY {
            get {
                return rt.offsetMin.y;
            }
            set {
                rt.offsetMin = new Vector2(rt.offsetMin.x, value);
            }
        }

        #endregion

        #region MaxValues

        public float MaxX {
            get {
                if (rt == null) {
                    rt = GetComponent<RectTransform>();
                }
                return rt.offsetMax.x;
            }
            set {
                if (rt == null) {
                    rt = GetComponent<RectTransform>();
                }
                rt.offsetMax = new Vector2(value, rt.offsetMax.y);
            }
        }

        public float MaxY {
            get {
                return rt.offsetMax.y;
            }
            set {
                rt.offsetMax = new Vector2(rt.offsetMax.x, value);
            }
        }

        #endregion
    }
}
