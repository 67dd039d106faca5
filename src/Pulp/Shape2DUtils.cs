/*
 * Provides angle-range arithmetic for arcs and overlap and crossing tests between circles and
 * segments. Arc ranges are start and end angles in radians that may wrap through zero.
 * GetArcAnglesIntersection and SubstractArcRads normalize them with MathUtils.FromZeroToTwoPi and
 * measure offsets around the circle, and IsInArc tests membership in a wrapping range. The circle
 * tests compare center distance with the radii, GetIntersectionArc turns two crossing points into
 * the arc facing another circle, and the segment tests find the point of the segment closest to a
 * circle's center. Many public overloads only reorder their arguments and forward to one
 * implementation.
 */
using UnityEngine;

namespace Pulp
{
    public static partial class Shape2DUtils
    {
        public static bool GetArcAnglesIntersection(Arc2D arc1, Arc2D arc2, out float startRads, out float endRads)
        {
            return GetArcAnglesIntersection(arc1.StartAngleRad, arc1.EndAngleRad, arc2.StartAngleRad, arc2.EndAngleRad, out startRads, out endRads);
        }

        /// <summary>
        /// Each range is unrolled so that start ≤ end, with end allowed to pass 2π, and the overlap
        /// is the larger start and the smaller end. A result with equal start and end still counts,
        /// and at most one range comes back. Example: 5.5→0.5 unrolls to 5.5→6.783, and 0.2→1.0
        /// misses it, so 0.2→1.0 is shifted to 6.483→7.283; the overlap 6.483→6.783 is found and
        /// folded back to 0.2→0.5.
        /// </summary>
        public static bool GetArcAnglesIntersection(float startRads1, float endRads1, float startRads2, float endRads2, out float startRads, out float endRads)
        {
            float s1 = MathUtils.FromZeroToTwoPi(startRads1);
            float e1 = MathUtils.FromZeroToTwoPi(endRads1);
            if (e1 < s1)
            {
                e1 += Mathf.PI * 2f;
            }

            float s2 = MathUtils.FromZeroToTwoPi(startRads2);
            float e2 = MathUtils.FromZeroToTwoPi(endRads2);
            if (e2 < s2)
            {
                e2 += Mathf.PI * 2f;
            }

            // Now, for a max and for a min.
            startRads = Mathf.Max(s1, s2);
            endRads = Mathf.Min(e1, e2);

            // Do they intersect?
            if (endRads < startRads)
            {
                // A range that wraps through zero may still meet the other one past the wrap.
                if (e1 > Mathf.PI * 2f && e2 <= Mathf.PI * 2f)
                {
                    s2 += Mathf.PI * 2f;
                    e2 += Mathf.PI * 2f;
                }
                else if (e2 > Mathf.PI * 2f && e1 <= Mathf.PI * 2f)
                {
                    s1 += Mathf.PI * 2f;
                    e1 += Mathf.PI * 2f;
                }
                else
                {
                    // This branch is reached only when neither range passes 2π, since two wrapping
                    // ranges both span 2π and always overlap in the first pass, so the empty
                    // result is final.
                    return false;
                }
                startRads = Mathf.Max(s1, s2);
                endRads = Mathf.Min(e1, e2);
                if (endRads < startRads)
                {
                    return false;
                }
                // The shifted overlap starts past 2π, so its start is brought back down; its end
                // is folded below.
                startRads = startRads - Mathf.PI * 2f;
            }

            // Return to [0, 2pi].
            if (endRads > Mathf.PI * 2f)
            {
                endRads = endRads - Mathf.PI * 2f;
            }
            return true;
        }

        /// <summary>
        /// The test is inclusive, and when start is greater than end the arc wraps through zero:
        /// for example, 5→1 contains 0.3 and 5.5 but not 3.
        /// </summary>
        private static bool IsInArc(float angle, float arcStart, float arcEnd)
        {
            if (arcStart <= arcEnd)
            {
                return angle >= arcStart && angle <= arcEnd;
            }
            return angle >= arcStart || angle <= arcEnd;
        }

        /// <summary>
        /// Removes the angle range subStart→subEnd from arc and returns how many arcs remain (0, 1
        /// or 2); only that many result arcs are meaningful, and both begin set to arc. The arc's
        /// own angles are used as given, while the removed bounds are normalized first.
        /// </summary>
        public static int SubstractArcRads(Arc2D arc, float subStart, float subEnd, out Arc2D resultArc1, out Arc2D resultArc2)
        {
            resultArc1 = arc;
            resultArc2 = arc;

            subStart = MathUtils.FromZeroToTwoPi(subStart);
            subEnd = MathUtils.FromZeroToTwoPi(subEnd);

            // Same position: no substraction.
            if (Mathf.Approximately(subStart, subEnd))
            {
                return 1;
            }

            float start = arc.StartAngleRad;
            float end = arc.EndAngleRad;

            bool startInDiff = IsInArc(subStart, start, end);
            bool endInDiff = IsInArc(subEnd, start, end);
            if (startInDiff)
            {
                if (endInDiff)
                {
                    // Remove the intersection part; a full circle keeps the one arc from subEnd to subStart.
                    if (end - start < Mathf.PI * 2f && MathUtils.FromZeroToTwoPi(subEnd - start) >= MathUtils.FromZeroToTwoPi(subStart - start))
                    {
                        // This branch is reached when the arc is not a full circle and subEnd lies
                        // at or after subStart measured from the arc start. For example, arc 0→3
                        // minus 1→2 gives offsets 1 and 2 and splits into 0→1 and 2→3.
                        resultArc1.SetAnglesRad(start, subStart);
                        resultArc2.SetAnglesRad(subEnd, end);
                        return 2;
                    }
                    // This covers a full circle, or a removed range that wraps past the arc's
                    // ends. For example, arc 0→3 minus 2→1 gives offsets 2 and 1, and what remains
                    // runs from subEnd to subStart, here 1→2.
                    resultArc1.SetAnglesRad(subEnd, subStart);
                    return 1;
                }
                else
                {
                    // Only the removal's start falls inside, so the arc is cut short at subStart.
                    resultArc1.EndAngleRad = subStart;
                    return 1;
                }
            }
            else
            {
                if (endInDiff)
                {
                    // Only the removal's end falls inside, so the arc now begins at subEnd.
                    resultArc1.StartAngleRad = subEnd;
                    return 1;
                }
                else
                {
                    // Neither bound is inside. Measured from the arc end, subEnd coming no earlier
                    // than subStart means the removal lies wholly outside and the arc stays;
                    // otherwise it covers the arc and 0 is returned. For example, arc 1→2 minus
                    // 3→4 gives offsets 1 and 2 and keeps the arc, while minus 0.5→2.5 gives about
                    // 4.78 and 0.5, so the arc is removed.
                    if (MathUtils.FromZeroToTwoPi(subEnd - end) >= MathUtils.FromZeroToTwoPi(subStart - end))
                    {
                        return 1;
                    }
                    return 0;
                }
            }
        }
        #region Old code

        // Returns false if a vertical line.
        private static bool GetLine(Vector2 v1, Vector2 v2, out float linearFactor, out float constantFactor)
        {
            // A vertical line has no slope, so the slope is reported as infinite and the constant
            // holds the mean of the two x values.
            if (Mathf.Approximately(v1.x, v2.x))
            {
                linearFactor = float.PositiveInfinity;
                constantFactor = 0.5f * (v1.x + v2.x);
                return false;
            }

            linearFactor = (v2.y - v1.y) / (v2.x - v1.x);
            // The intercept y − slope·x is averaged over both points: for example, (0,1) and (2,5)
            // give slope 2 and intercept 0.5·(6 − 2·2) = 1.
            constantFactor = Mathf.Approximately(linearFactor, 0) ? 0.5f * (v1.y + v2.y) : 0.5f * (v1.y + v2.y - (v1.x + v2.x) * linearFactor);
            return true;
        }


        private static void GetMinMax(float v1, float v2, out float min, out float max)
        {
            if (v1 <= v2)
            {
                min = v1;
                max = v2;
            }
            else
            {
                min = v2;
                max = v1;
            }
        }


        /// <summary>
        /// Each range may be given in either order, and the overlap test is inclusive, so ranges
        /// meeting at a single value still count.
        /// </summary>
        private static bool IntersectRange(float start1, float end1, float start2, float end2, out float min, out float max)
        {
            float s1, e1;
            GetMinMax(start1, end1, out s1, out e1);
            float s2, e2;
            GetMinMax(start2, end2, out s2, out e2);

            min = Mathf.Max(s1, s2);
            max = Mathf.Min(e1, e2);

            return min <= max;
        }

        #endregion // Old code

        #region Circle

        /// <summary>
        /// Returns true when c2 fits inside c1, touching from inside included: r1 = 5, r2 = 2 and
        /// centers 3 apart give 2 ≤ 2.
        /// </summary>
        public static bool Contains(this Circle c1, Circle c2)
        {
            return c2.radius <= c1.radius - Vector2.Distance(c1.center, c2.center);
        }


        public static bool Overlaps(this Circle c1, Circle c2)
        {
            return Overlap(c1, c2);
        }


        /// <summary>
        /// Returns true when the discs share at least one point, which also holds when one disc
        /// contains the other.
        /// </summary>
        public static bool Overlap(Circle c1, Circle c2)
        {
            return c1.radius + c2.radius >= Vector2.Distance(c1.center, c2.center);
        }


        public static bool Intersects(this Circle c1, Circle c2)
        {
            return Intersect(c1, c2);
        }


        /// <summary>
        /// Returns true when the borders cross or touch, that is |r1 − r2| ≤ d ≤ r1 + r2. With r1 =
        /// 5, r2 = 2 and d = 1 the small circle sits wholly inside, so 3 ≤ 1 fails and the result
        /// is false.
        /// </summary>
        public static bool Intersect(Circle c1, Circle c2)
        {
            float d = Vector2.Distance(c1.center, c2.center);
            return c1.radius + c2.radius >= d && Mathf.Abs(c1.radius - c2.radius) <= d;
        }


        public static bool Intersects(this Circle c1, Circle c2, out pair<Vector2, Vector2> intersections)
        {
            return Intersect(c1, c2, out intersections);
        }


        /// <summary>
        /// Both arcs come from the same pair of crossing points; each lies on its own circle and is
        /// chosen toward the other circle's center.
        /// </summary>
        public static bool Intersect(Circle c1, Circle c2, out Arc2D arc1, out Arc2D arc2)
        {
            pair<Vector2, Vector2> intersections;
            if (Intersect(c1, c2, out intersections))
            {
                arc1 = Shape2DUtils.GetIntersectionArc(c1, intersections, c2.center);
                arc2 = Shape2DUtils.GetIntersectionArc(c2, intersections, c1.center);
                return true;
            }
            arc1 = default(Arc2D);
            arc2 = default(Arc2D);
            return false;
        }


        // Assumes that both circles intersect. The result arc is the arc contained in the
        // circle and on the "other" side (the intersection arc does not contain the center).
        public static Arc2D GetIntersectionArc(Circle circle, pair<Vector2, Vector2> intersections, Vector2 otherCircleCenter)
        {
            return GetIntersectionArc(circle, intersections.first, intersections.second, otherCircleCenter);
        }


        /// <summary>
        /// Angles are normalized and sorted so that i1r ≤ i2r. The arc runs i1r→i2r when the
        /// direction to the other center falls between them, otherwise i2r→i1r through zero. For
        /// example, crossings at 5.8 and 0.5 with the other center at 0.1 give the arc 5.8→0.5.
        /// </summary>
        public static Arc2D GetIntersectionArc(Circle circle, Vector2 intersection1, Vector2 intersection2, Vector2 otherCircleCenter)
        {
            float i1r = MathUtils.FromZeroToTwoPi(circle.GetAngleRadsTowardPoint(intersection1));
            float i2r = MathUtils.FromZeroToTwoPi(circle.GetAngleRadsTowardPoint(intersection2));
            float oc = MathUtils.FromZeroToTwoPi(circle.GetAngleRadsTowardPoint(otherCircleCenter));

            // Arc1 will always be the smaller angle.
            if (i2r < i1r)
            {
                float tmp = i2r;
                i2r = i1r;
                i1r = tmp;
            }

            if (oc >= i1r && oc <= i2r)
            {
                return new Arc2D(circle, i1r, i2r);
            }
            else
            {
                return new Arc2D(circle, i2r, i1r);
            }
        }

        #endregion

        #region Segment2D

        public static bool Contains(this Circle c, Segment2D s)
        {
            return c.Contains(s.start) && c.Contains(s.end);
        }


        /// <summary>
        /// These overloads only reorder their arguments and forward to Overlap(Segment2D, Circle).
        /// </summary>
        public static bool Overlaps(this Circle c, Segment2D s)
        {
            return Overlap(s, c);
        }


        public static bool Overlaps(this Segment2D s, Circle c)
        {
            return Overlap(s, c);
        }


        public static bool Overlap(Circle c, Segment2D s)
        {
            return Overlap(s, c);
        }


        /// <summary>
        /// Finds the squared distance from the center to the closest point of the segment and
        /// compares it with the squared radius, so no square root of that distance is taken.
        /// </summary>
        public static bool Overlap(Segment2D s, Circle c)
        {
            Vector2 rayDir = s.end - s.start;
            float rayLen = rayDir.magnitude;
            // A zero-length segment is treated as a point, since normalizing its direction would
            // divide by zero.
            if (rayLen == 0)
            {
                return c.Contains(s.start);
            }
            rayDir *= 1.0f / rayLen;

            Vector2 e = c.center - s.start;
            float rayProj = Vector2.Dot(rayDir, e);
            float dist;
            // Only consider the ray, not the whole line.
            if (rayProj > 0 && rayProj < rayLen)
            {
                // Example: segment (0,0)→(4,0) and center (2,1) project to 2, inside the segment,
                // so the perpendicular squared distance is 1. A center at (6,0) projects past the
                // end and is measured from (4,0) instead, giving 4.
                dist = (e - rayProj * rayDir).sqrMagnitude;
            }
            else
            {
                dist = rayProj <= 0 ? e.sqrMagnitude : (c.center - s.end).sqrMagnitude;
            }
            return dist <= c.radius * c.radius;
        }


        public static bool Overlaps(this Circle c, Segment2D s, out Segment2D intersection)
        {
            return Overlap(s, c, out intersection);
        }


        public static bool Overlaps(this Segment2D s, Circle c, out Segment2D intersection)
        {
            return Overlap(s, c, out intersection);
        }


        public static bool Overlap(Circle c, Segment2D s, out Segment2D intersection)
        {
            return Overlap(s, c, out intersection);
        }


        public static bool Intersect(Circle c, Segment2D s)
        {
            return Intersect(s, c);
        }


        public static bool Intersect(Segment2D s, Circle c)
        {
            // Returns true when the segment meets the disc but its endpoints are not both inside
            // it.
            return Overlap(s, c) && !Contains(c, s);
        }


        public static bool Intersects(this Circle c, Segment2D s, out Pair<Vector2, Vector2> intersections)
        {
            return Intersect(s, c, out intersections);
        }


        public static bool Intersects(this Segment2D s, Circle c, out Pair<Vector2, Vector2> intersections)
        {
            return Intersect(s, c, out intersections);
        }


        public static bool Intersect(Circle c, Segment2D s, out Pair<Vector2, Vector2> intersections)
        {
            return Intersect(s, c, out intersections);
        }


        public static bool Intersect(Segment2D s, Circle c, out Pair<Vector2, Vector2> intersections)
        {
            // The segment is first clipped to the disc, and clipped endpoints lying on the border
            // are the crossing points. A single border point fills both slots of the pair; when
            // neither endpoint is on the border, no crossing is reported and the pair is null.
            Segment2D clipped;
            if (!Overlap(s, c, out clipped))
            {
                intersections = null;
                return false;
            }
            if (c.IsOnBorder(clipped.start))
            {
                if (c.IsOnBorder(clipped.end))
                {
                    intersections = new Pair<Vector2, Vector2>(clipped.start, clipped.end);
                }
                else
                {
                    intersections = new Pair<Vector2, Vector2>(clipped.start, clipped.start);
                }
            }
            else if (c.IsOnBorder(clipped.end))
            {
                intersections = new Pair<Vector2, Vector2>(clipped.end, clipped.end);
            }
            else
            {
                intersections = null;
                return false;
            }
            return true;
        }


        /// <summary>
        /// These two overloads differ only in their out type, a segment or a single point, and both
        /// forward to Intersect.
        /// </summary>
        public static bool Intersects(this Segment2D s1, Segment2D s2, out Segment2D intersection)
        {
            return Intersect(s1, s2, out intersection);
        }


        public static bool Intersects(this Segment2D s1, Segment2D s2, out Vector2 intersection)
        {
            return Intersect(s1, s2, out intersection);
        }

        #endregion // Segment2D
    }
}
