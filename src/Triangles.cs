/*
 * Tests whether two 3D triangles intersect by the plane-interval method. Each triangle's vertices
 * are measured against the other's plane, and the test ends early if all three lie on one side.
 * Otherwise both triangles are cut by the line where the planes meet, each cut is projected onto
 * that line's direction as an interval, and the triangles collide when the two intervals overlap.
 */
using UnityEngine;

public struct Triangle3 {
    public Vector3 v0;
    public Vector3 v1;
    public Vector3 v2;

    public Triangle3(Vector3 v0, Vector3 v1, Vector3 v2) {
        this.v0 = v0;
        this.v1 = v1;
        this.v2 = v2;
    }
    public Plane GetPlane() {
        // A zero-area triangle yields a zero normal, which Collide treats as no collision.
        return new Plane(v0,v1,v2);
    }
}

public static class TriangleUtils {
    public static bool Collide(Triangle3 t1, Triangle3 t2) {
        Plane plane1 = t1.GetPlane();
        // Degenerate case
        if (plane1.normal.sqrMagnitude == 0f)
            return false;
        float d0 = plane1.GetDistanceToPoint(t2.v0),
              d1 = plane1.GetDistanceToPoint(t2.v1),
              d2 = plane1.GetDistanceToPoint(t2.v2);
        // A vertex exactly on the plane counts as the non-positive side, so all-zero distances, as
        // for coplanar triangles, also return false here.
        bool dPos0 = d0 > 0f, dPos1 = d1 > 0f, dPos2 = d2 > 0f;
        if (dPos0 == dPos1 && dPos0 == dPos2)
            return false;

        Plane plane2 = t2.GetPlane();
        // Degenerate case
        if (plane2.normal.sqrMagnitude == 0f)
            return false;
        float d0_ = plane2.GetDistanceToPoint(t1.v0),
              d1_ = plane2.GetDistanceToPoint(t1.v1),
              d2_ = plane2.GetDistanceToPoint(t1.v2);
        bool dPos0_ = d0_ > 0f, dPos1_ = d1_ > 0f, dPos2_ = d2_ > 0f;
        if (dPos0_ == dPos1_ && dPos0_ == dPos2_)
            return false;

        // Direction of the line where the two planes meet.
        Vector3 dir = Vector3.Cross(plane1.normal,plane2.normal);
        float sqrMag = dir.sqrMagnitude;
        // Planes are parallel
        if (sqrMag <= Mathf.Epsilon)
            return false;

        // Planes not parallel = Planes collide = triangles collide
        dir *= 1f / Mathf.Sqrt(sqrMag);

        float projV0_1 = Vector3.Dot(t1.v0,dir),
              projV1_1 = Vector3.Dot(t1.v1,dir),
              projV2_1 = Vector3.Dot(t1.v2,dir);

        // Interval of triangle 1
        float minInt1 = float.PositiveInfinity,
              maxInt1 = float.NegativeInfinity;

        // Where an edge crosses the plane, |d0 / (d1 - d0)| is the fraction along it, e.g. d0 = -1
        // and d1 = 3 give 0.25, and the crossing's position on the line is lerped from the end
        // projections at that fraction.
        if (dPos0_ != dPos1_)
            minInt1 = maxInt1 = Mathf.Lerp(projV0_1,projV1_1,Mathf.Abs(d0_ / (d1_ - d0_)));
        // Each further crossing widens the interval between minInt1 and maxInt1.
        if (dPos1_ != dPos2_) {
            float interVal = Mathf.Lerp(projV1_1,projV2_1,Mathf.Abs(d1_ / (d2_ - d1_)));
            if (interVal < minInt1)
                minInt1 = interVal;
            if (interVal > maxInt1)
                maxInt1 = interVal;
        }
        if (dPos0_ != dPos2_) {
            float interVal = Mathf.Lerp(projV0_1,projV2_1,Mathf.Abs(d0_ / (d2_ - d0_)));
            if (interVal < minInt1)
                minInt1 = interVal;
            if (interVal > maxInt1)
                maxInt1 = interVal;
        }

        float projV0_2 = Vector3.Dot(t2.v0,dir),
              projV1_2 = Vector3.Dot(t2.v1,dir),
              projV2_2 = Vector3.Dot(t2.v2,dir);
        
        // Triangle 2's interval
        float minInt2 = float.PositiveInfinity,
              maxInt2 = float.NegativeInfinity;

        // The same steps for triangle 2, using its distances to plane 1.
        if (dPos0 != dPos1)
            minInt2 = maxInt2 = Mathf.Lerp(projV0_2,projV1_2,Mathf.Abs(d0 / (d1 - d0)));
        if (dPos1 != dPos2) {
            float interVal = Mathf.Lerp(projV1_2,projV2_2,Mathf.Abs(d1 / (d2 - d1)));
            if (interVal < minInt2)
                minInt2 = interVal;
            if (interVal > maxInt2)
                maxInt2 = interVal;
        }
        if (dPos0 != dPos2) {
            float interVal = Mathf.Lerp(projV0_2,projV2_2,Mathf.Abs(d0 / (d2 - d0)));
            if (interVal < minInt2)
                minInt2 = interVal;
            if (interVal > maxInt2)
                maxInt2 = interVal;
        }
    
        // Touching intervals count as a collision.
        return minInt1 <= maxInt2 && minInt2 <= maxInt1;
    }
}
