using UnityEngine;

namespace Pulp {

    /// <summary>
    /// Simple MonoBehaviour that expose points coordinates of the attached RectTransform anchors.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class RectTransformAnchors : MonoBehaviour {

        /// <summary>
        /// You may specify an external RectTransform to alter.
        /// <para> If this is not specified the component will search one attached to itself.
        /// </summary>
        public RectTransform rt;

        /// <summary>
        /// A RectTransform assigned in the inspector takes precedence. Until Awake runs, the
        /// properties see only that assignment.
        /// </summary>
        private void Awake() {
            if (rt == null) {
                rt = GetComponent<RectTransform>();
            }
        }

        #region MinValues

        /// <summary>
        /// Anchors are fractions of the parent rect: 0 is the left or bottom edge and 1 is the
        /// right or top edge.
        /// </summary>
        public float MinX {
            get {
                return rt.anchorMin.x;
            }
            set {
                // anchorMin is a struct value, so the whole vector is reassigned with one axis
                // changed.
                rt.anchorMin = new Vector2(value, rt.anchorMin.y);
            }
        }

        public float MinY {
            get {
                return rt.anchorMin.y;
            }
            set {
                rt.anchorMin = new Vector2(rt.anchorMin.x, value);
            }
        }

        #endregion

        #region MaxValues

        public float MaxX {
            get {
                return rt.anchorMax.x;
            }
            set {
                rt.anchorMax = new Vector2(value, rt.anchorMax.y);
            }
        }

        public float MaxY {
            get {
                return rt.anchorMax.y;
            }
            set {
                rt.anchorMax = new Vector2(rt.anchorMax.x, value);
            }
        }

        #endregion
    }
}
