using UnityEngine;

namespace Pulp
{
    public static partial class Shape2DUtils
    {
        #region Circle

        /// <summary>
        /// The points where the boundaries meet (the same point twice on tangency). False when
        /// Intersect(c1, c2) is, and for concentric circles.
        /// </summary>
        public static bool Intersect(Circle c1, Circle c2, out pair<Vector2, Vector2> intersections)
        {
            Vector2 delta = c2.center - c1.center;
            float d = delta.magnitude;
            if (d == 0f || !Intersect(c1, c2))
            {
                intersections = default(pair<Vector2, Vector2>);
                return false;
            }

            // Distance from c1's center to the chord joining both points, along the centers' axis.
            Vector2 axis = delta / d;
            float a = (d * d + c1.radius * c1.radius - c2.radius * c2.radius) / (2f * d);
            float h = Mathf.Sqrt(Mathf.Max(0f, c1.radius * c1.radius - a * a));
            Vector2 chordCenter = c1.center + a * axis;
            Vector2 halfChord = h * new Vector2(-axis.y, axis.x);

            intersections = new pair<Vector2, Vector2>(chordCenter + halfChord, chordCenter - halfChord);
            return true;
        }


        /// <summary>
        /// The two outer tangents of the capsule joining c1 to c2, both running from c1 to c2: left
        /// is on the left of the c1-to-c2 direction. False when one circle contains the other.
        /// </summary>
        public static bool GetCapsuleSegments(Circle c1, Circle c2, out Segment2D left, out Segment2D right)
        {
            Vector2 delta = c2.center - c1.center;
            float d = delta.magnitude;
            if (d <= Mathf.Abs(c1.radius - c2.radius))
            {
                left = right = default(Segment2D);
                return false;
            }

            // A tangent's normal n meets n . (c2 - c1) = r1 - r2.
            Vector2 axis = delta / d;
            Vector2 leftAxis = new Vector2(-axis.y, axis.x);
            float cos = (c1.radius - c2.radius) / d;
            float sin = Mathf.Sqrt(Mathf.Max(0f, 1f - cos * cos));
            Vector2 leftNormal = cos * axis + sin * leftAxis;
            Vector2 rightNormal = cos * axis - sin * leftAxis;

            left = new Segment2D(c1.center + c1.radius * leftNormal, c2.center + c2.radius * leftNormal);
            right = new Segment2D(c1.center + c1.radius * rightNormal, c2.center + c2.radius * rightNormal);
            return true;
        }

        #endregion

        #region Segment2D

        /// <summary>
        /// The part of the segment inside the circle (borders included), in the segment's
        /// direction.
        /// </summary>
        public static bool Overlap(Segment2D s, Circle c, out Segment2D intersection)
        {
            Vector2 delta = s.Delta;
            Vector2 fromCenter = s.start - c.center;
            float a = delta.sqrMagnitude;
            // A zero-length segment is treated as a point.
            if (a == 0f)
            {
                intersection = s;
                return c.Contains(s.start);
            }

            // Solves |fromCenter + t * delta| = radius for t.
            float halfB = Vector2.Dot(fromCenter, delta);
            float discriminant = halfB * halfB - a * (fromCenter.sqrMagnitude - c.radius * c.radius);
            if (discriminant < 0f)
            {
                intersection = default(Segment2D);
                return false;
            }
            float root = Mathf.Sqrt(discriminant);
            float t1 = (-halfB - root) / a;
            float t2 = (-halfB + root) / a;
            if (t1 > 1f || t2 < 0f)
            {
                intersection = default(Segment2D);
                return false;
            }

            intersection = new Segment2D(c.center + fromCenter + Mathf.Max(t1, 0f) * delta, c.center + fromCenter + Mathf.Min(t2, 1f) * delta);
            return true;
        }


        /// <summary>
        /// The common part: a zero-length segment where they cross, or the shared stretch of two
        /// overlapping collinear segments (in s1's direction).
        /// </summary>
        public static bool Intersect(Segment2D s1, Segment2D s2, out Segment2D intersection)
        {
            Vector2 point;
            if (Intersect(s1, s2, out point))
            {
                intersection = new Segment2D(point, point);
                return true;
            }

            intersection = default(Segment2D);
            Vector2 r = s1.Delta;
            float sqrLength = r.sqrMagnitude;
            // Only collinear segments can still share a part.
            if (sqrLength == 0f || !Mathf.Approximately(Cross(s2.start - s1.start, r), 0f) || !Mathf.Approximately(Cross(s2.end - s1.start, r), 0f))
            {
                return false;
            }

            float min, max;
            if (!IntersectRange(0f, 1f, Vector2.Dot(s2.start - s1.start, r) / sqrLength, Vector2.Dot(s2.end - s1.start, r) / sqrLength, out min, out max))
            {
                return false;
            }
            intersection = new Segment2D(s1.GetRelativePoint(min), s1.GetRelativePoint(max));
            return true;
        }


        /// <summary>
        /// The single point where the segments cross, ends included. Parallel segments give false,
        /// even when collinear and overlapping.
        /// </summary>
        public static bool Intersect(Segment2D s1, Segment2D s2, out Vector2 intersection)
        {
            Vector2 r = s1.Delta;
            Vector2 s = s2.Delta;
            Vector2 startsDelta = s2.start - s1.start;
            float denominator = Cross(r, s);
            if (Mathf.Approximately(denominator, 0f))
            {
                intersection = default(Vector2);
                return false;
            }

            // s1.start + t * r == s2.start + u * s
            float t = Cross(startsDelta, s) / denominator;
            float u = Cross(startsDelta, r) / denominator;
            if (t < 0f || t > 1f || u < 0f || u > 1f)
            {
                intersection = default(Vector2);
                return false;
            }

            intersection = s1.GetRelativePoint(t);
            return true;
        }


        private static float Cross(Vector2 v1, Vector2 v2)
        {
            return v1.x * v2.y - v1.y * v2.x;
        }

        #endregion // Segment2D
    }
}
