/*
 * Models a circular arc as a circle plus start and end angles in radians, measured from the
 * positive x axis and normalized by MathUtils.FromZeroToTwoPi. An arc whose start angle is greater
 * than its end angle wraps through angle zero, and every range test goes through
 * ContainsNormalizedAngle to handle that case. Each query reduces a point or direction to an angle
 * on the underlying circle, tests it against the arc, and falls back to an end point when it lies
 * outside.
 */
using UnityEngine;

namespace Pulp
{
    public struct Arc2D : IShapeContour2D, IArea2D
    {
        public Circle circle;
        private float startAngleRad;
        private float endAngleRad;

        public Arc2D(Circle circle)
        {
            // Stores 2π directly rather than through the setter, so the range 0 to 2π covers the
            // whole circle.
            this.circle = circle;
            this.startAngleRad = 0;
            this.endAngleRad = 2 * Mathf.PI;
        }

        public Arc2D(Circle circle, float startAngleRad, float endAngleRad)
        {
            this.circle = circle;
            // A struct constructor must assign every field before it can call the property
            // setters, which then normalize the given angles.
            this.startAngleRad = 0;
            this.endAngleRad = 0;
            StartAngleRad = startAngleRad;
            EndAngleRad = endAngleRad;
        }

        public float StartAngleRad
        {
            get { return startAngleRad; }
            set { startAngleRad = MathUtils.FromZeroToTwoPi(value); }
        }

        public float StartAngleDeg
        {
            get { return startAngleRad*Mathf.Rad2Deg; }
            set { StartAngleRad = value*Mathf.Deg2Rad; }
        }

        public float EndAngleRad
        {
            get { return endAngleRad; }
            set { endAngleRad = MathUtils.FromZeroToTwoPi(value); }
        }

        public float EndAngleDeg
        {
            get { return endAngleRad*Mathf.Rad2Deg; }
            set { EndAngleRad = value*Mathf.Deg2Rad; }
        }

        public Vector2 StartPoint
        {
            get { return circle.GetPointAtAngle(startAngleRad); }
        }

        public Vector2 EndPoint
        {
            get { return circle.GetPointAtAngle(endAngleRad); }
        }

        public void SetAnglesRad(float start, float end)
        {
            StartAngleRad = start;
            EndAngleRad = end;
        }

        #region IArea2D Members

        public Rect Bounds
        {
            get
            {
                // determine the plane lines this arc completely overlaps
                var overlapLeft = false;
                var overlapRight = false;
                var overlapBottom = false;
                var overlapTop = false;
                // An axis extreme is reached when its angle (0 right, π/2 top, π left, 3π/2
                // bottom) lies inside the arc; that side then uses the full radius, otherwise the
                // end point further out. Example: unit circle at the origin, start 0, end π/2
                // reaches right and top only, giving Rect(0, 0, 1, 1).
                if (endAngleRad >= startAngleRad)
                {
                    overlapLeft = startAngleRad <= Mathf.PI && endAngleRad >= Mathf.PI;
                    // Angle 0 and 2π are the same direction, so a non-wrapping arc reaches the
                    // right extreme only when one end sits exactly on that seam.
                    overlapRight = startAngleRad == 0 || endAngleRad == 2*Mathf.PI;
                    overlapTop = startAngleRad <= Mathf.PI*0.5f && endAngleRad >= Mathf.PI*0.5f;
                    overlapBottom = startAngleRad <= Mathf.PI*1.5f && endAngleRad >= Mathf.PI*1.5f;
                }
                else
                {
                    // when start angle > end angle, it means that the arc passes at least one whole plane cross
                    overlapLeft = startAngleRad <= Mathf.PI || endAngleRad >= Mathf.PI;
                    overlapRight = true;
                    overlapTop = startAngleRad <= Mathf.PI*0.5f || endAngleRad >= Mathf.PI*0.5f;
                    overlapBottom = startAngleRad <= Mathf.PI*1.5f || endAngleRad >= Mathf.PI*1.5f;
                }

                var startPt = StartPoint;
                var endPt = EndPoint;

                var left = overlapLeft ? circle.center.x - circle.radius : Mathf.Min(startPt.x, endPt.x);
                var right = overlapRight ? circle.center.x + circle.radius : Mathf.Max(startPt.x, endPt.x);
                var bottom = overlapBottom ? circle.center.y - circle.radius : Mathf.Min(startPt.y, endPt.y);
                var top = overlapTop ? circle.center.y + circle.radius : Mathf.Max(startPt.y, endPt.y);
                return new Rect(left, bottom, right - left, top - bottom);
            }
        }

        #endregion

        #region IShapeContour2D Members

        public bool OverlapPoint(Vector2 point)
        {
            var diff = point - circle.center;
            // Squared distances are compared within Mathf.Approximately's tolerance, so points
            // clearly inside or outside the disc never overlap.
            if (Mathf.Approximately(diff.sqrMagnitude, circle.radius*circle.radius))
            {
                var angle = NormalizeAngle(Mathf.Atan2(diff.y, diff.x));
                return ContainsNormalizedAngle(angle);
            }

            return false;
        }

        public Vector2 GetClosestPointOf(Vector2 point)
        {
            var diff = point - circle.center;
            // At the center, Atan2(0, 0) gives 0, so the center is treated as lying at angle zero.
            var pointAngleRad = NormalizeAngle(Mathf.Atan2(diff.y, diff.x));

            // Inside the angular range the radial projection is the nearest arc point; outside it,
            // the end point with the smaller straight-line distance wins.
            if (ContainsNormalizedAngle(pointAngleRad))
            {
                return circle.GetPointAtAngle(pointAngleRad);
            }
            else
            {
                var startPt = StartPoint;
                var endPt = EndPoint;

                if ((point - startPt).sqrMagnitude <= (point - endPt).sqrMagnitude)
                {
                    return StartPoint;
                }
                else
                {
                    return EndPoint;
                }
            }
        }

        public Vector2 GetClosestNormalMatchingPoint(Vector2 point, Vector2 normal, out Vector2 resultNormal)
        {
            var normalAngle = MathUtils.FromZeroToTwoPi(Mathf.Atan2(normal.y, normal.x));

            // The opposite direction is the only other circle point with a parallel radial normal.
            // Example: normal (0, 1) gives angle π/2 and reverse 3π/2.
            var reverseNormalAngle = normalAngle > Mathf.PI ? normalAngle - Mathf.PI : normalAngle + Mathf.PI;

            if (ContainsNormalizedAngle(normalAngle))
            {
                if (ContainsNormalizedAngle(reverseNormalAngle))
                {
                    var pt1 = circle.GetPointAtAngle(normalAngle);
                    var pt2 = circle.GetPointAtAngle(reverseNormalAngle);

                    // When both candidates lie on the arc, the one nearer the query point wins and
                    // the returned normal is flipped to match it.
                    if ((pt1 - point).sqrMagnitude <= (pt2 - point).sqrMagnitude)
                    {
                        resultNormal = normal.normalized;
                        return pt1;
                    }
                    else
                    {
                        resultNormal = -normal.normalized;
                        return pt2;
                    }
                }
                else
                {
                    resultNormal = normal.normalized;
                    return circle.GetPointAtAngle(normalAngle);
                }
            }
            else
            {
                if (ContainsNormalizedAngle(reverseNormalAngle))
                {
                    resultNormal = -normal.normalized;
                    return circle.GetPointAtAngle(reverseNormalAngle);
                }
                else
                {
                    // With neither direction on the arc, each end is scored by its smaller angular
                    // distance to either direction, and the closer end returns with its own radial
                    // unit normal, which need not be parallel to the given one.
                    var normalAngleDist = Mathf.Min(
                        AngularDistance(normalAngle, startAngleRad),
                        AngularDistance(reverseNormalAngle, startAngleRad)
                        );

                    var reverseNormalAngleDist = Mathf.Min(
                        AngularDistance(normalAngle, endAngleRad),
                        AngularDistance(reverseNormalAngle, endAngleRad)
                        );

                    if (normalAngleDist <= reverseNormalAngleDist)
                    {
                        resultNormal = GetNormalVector(startAngleRad);
                        return StartPoint;
                    }
                    else
                    {
                        resultNormal = GetNormalVector(endAngleRad);
                        return EndPoint;
                    }
                }
            }
        }

        public Vector2 GetNormalAt(Vector2 contourPoint)
        {
            // Uses the full circle, so any point yields a radial direction whether or not its
            // angle is inside the arc.
            return circle.GetNormalAt(contourPoint);
        }

        #endregion

        #region Internals

        private Vector2 GetNormalVector(float angleRad)
        {
            return new Vector2(Mathf.Cos(angleRad), Mathf.Sin(angleRad));
        }

        private float NormalizeAngle(float angle)
        {
            return MathUtils.FromZeroToTwoPi(angle);
        }

        /// <summary>
        /// A non-wrapping arc includes both ends; a wrapping one accepts angles at or after start
        /// or at or before end. Example: start 3π/2, end π/2 contains 0 and π/4 but not π.
        /// </summary>
        private bool ContainsNormalizedAngle(float angle)
        {
            if (startAngleRad <= endAngleRad)
            {
                return startAngleRad <= angle && endAngleRad >= angle;
            }
            else
            {
                return startAngleRad <= angle || endAngleRad >= angle;
            }
        }

        private float AngularDistance(float angle1, float angle2)
        {
            // Wraps the difference with MathUtils.FromMinusPiToPi before taking its size, so
            // angles on either side of the zero seam are not measured the long way.
            return Mathf.Abs(MathUtils.FromMinusPiToPi(angle2 - angle1));
        }

        #endregion
    }
}
