using UnityEngine;

namespace Pulp {
    public partial struct Segment2D {
        /// <summary>
        /// Every point of a segment has the same normal, so this is the point of the segment closest
        /// to the given point. The result normal is the side normal facing the given normal
        /// (RightNormal for a zero normal).
        /// </summary>
        public Vector2 GetClosestNormalMatchingPoint(Vector2 point, Vector2 normal, out Vector2 resultNormal) {
            Vector2 rightNormal = RightNormal;
            resultNormal = Vector2.Dot(normal, rightNormal) >= 0f ? rightNormal : -rightNormal;
            
            Vector2 delta = Delta;
            float sqrLength = delta.sqrMagnitude;
            // A zero-length segment is a point.
            if (sqrLength == 0f) { return start; }
            
            return GetRelativePoint(Mathf.Clamp01(Vector2.Dot(point - start, delta) / sqrLength));
        }
    }
}
