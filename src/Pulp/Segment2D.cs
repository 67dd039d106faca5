/*
 * Value type for a 2D segment from start to end with geometric queries: bounds, point overlap,
 * length, direction, normals, side tests and interpolation. Equality ignores direction, so a
 * segment equals its reversal. The XOR hash is symmetric too, so equal segments hash alike.
 */
using System;
using UnityEngine;
using System.Runtime.CompilerServices;

namespace Pulp {
    public partial struct Segment2D : IShapeContour2D, IArea2D {
        public Vector2 start;
        public Vector2 end;
        
        public Segment2D(Vector2 start, Vector2 end) {
            this.start = start;
            this.end = end;
        }
        
        public override int GetHashCode() {
            return start.GetHashCode() ^ end.GetHashCode();
        }
        
        public override bool Equals(object obj) {
            return obj is Segment2D && this == (Segment2D) obj;
        }
        
        public static bool operator ==(Segment2D a, Segment2D b) {
            // Matches in either orientation: (a,b) equals (b,a).
            return (a.start == b.start && a.end == b.end) || (a.start == b.end && a.end == b.start);
        }
        
        public static bool operator !=(Segment2D a, Segment2D b) {
            return !(a == b);
        }
        
        public Rect Bounds {
            get {
                float x = start.x; float y = start.y;
                float w = end.x - x; float h = end.y - y;
                
                // Swaps in the smaller coordinate so the Rect has non-negative size: start (3,1)
                // and end (1,4) give x 1, y 1, w 2, h 3.
                if (w < 0f) { w = -w; x = end.x; }
                if (h < 0f) { h = -h; y = end.y; }
                
                return new Rect(x, y, w, h);
            }
        }
        
        public bool OverlapPoint(Vector2 point) {
            // A point lies on the segment when its distances to both ends add up to the length,
            // within Mathf.Approximately's tolerance.
            return Mathf.Approximately(Vector2.Distance(start, end), Vector2.Distance(point, start) + Vector2.Distance(point, end));
        }
        
        public Vector2 GetClosestPointOf(Vector2 point) {
            return GetClosestNormalMatchingPoint(point, Vector2.zero, out _);
        }
        
        //Normal at contour point
        public Vector2 GetNormalAt(Vector2 contourPoint) {
            // The same normal is returned for every point of the segment.
            return RightNormal;
        }
        
        public float Length { get { return Vector2.Distance(start, end); } }
        public float SqrLength { get { return (end - start).sqrMagnitude; } }
        
        public Segment2D Reversed { get { return new Segment2D(end, start); } }
        
        public void Reverse() {
            var temp = start;
            start = end;
            end = temp;
        }
        
        public Vector2 Direction { get { return (end - start).normalized; } }
        public Vector2 Delta { get { return (end - start); } }
        
        public Vector2 LeftNormal {
            get {
                Vector2 d = end - start;
                d.Normalize();
                return new Vector2(-d.y, d.x);
            }
        }
        
        public Vector2 RightNormal {
            get {
                Vector2 d = end - start;
                d.Normalize();
                // Turns the direction by -90°: direction (1,0) gives (0,-1). For a zero-length
                // segment Normalize yields zero, so both normals are zero.
                return new Vector2(d.y, -d.x);
            }
        }
        
        /// <summary>
        /// The strict comparison puts points on the line on neither side.
        /// </summary>
        public bool IsOnRightSide(Vector2 point) { return Vector2.Dot(RightNormal, point - start) > 0f; }
        public bool IsOnLeftSide(Vector2 point) { return Vector2.Dot(LeftNormal, point - start) > 0f; }
        
        public Vector2 GetRelativePoint(float t) {
            // Unclamped, so t outside 0..1 extends past the ends: t = 2 gives end + Delta.
            return Vector2.LerpUnclamped(start, end, t);
        }
    }
}
