/*
 * Moves each vertex that passes the predicate back onto the planes it lies in front of. Only
 * planes with a positive signed distance to the current position count, and the three farthest are
 * kept. With one such plane the point is projected onto it. With two, the point moves to the
 * nearest point on the line where the two planes meet. With three, it moves to the point where all
 * three meet. If the planes have no single common point, it falls back to the two-plane result or
 * to the single-plane projection.
 */
using UnityEngine;

public class MultiPlaneCutTransformation : IVerticesTransformation {
    public int order;
    public Plane[] planes;
    public System.Predicate<VertexData> affectVertexCondition;

    public MultiPlaneCutTransformation(int order, Plane[] planes, System.Predicate<VertexData> affectVertexCondition) {
        this.order = order;
        this.planes = planes ?? new Plane[0];
        // A null predicate is replaced by one that accepts every vertex.
        this.affectVertexCondition = affectVertexCondition ?? (v => true);
    }

    public int Order {
        get { return order; }
    }

    public Vector3 GetTransformedPosition(MeshData mesh, VertexData vertex, Vector3 previousOrderResult, Vector3 currentOrderResult) {
        if (!affectVertexCondition(vertex)) {
            return currentOrderResult;
        }
        Plane p1 = new Plane();
        Plane p2 = new Plane();
        Plane p3 = new Plane();
        float d1 = 0f;
        float d2 = 0f;
        float d3 = 0f;
        // Keeps the three largest positive distances sorted, so that d1 >= d2 >= d3. Planes at
        // distance 0 or behind the point never pass d > d3 while d3 starts at 0. For example,
        // distances 0.5, 2 and 1 end as d1=2, d2=1 and d3=0.5.
        for(int i = planes.Length - 1; i >= 0; i--) {
            float d = planes[i].GetDistanceToPoint(currentOrderResult);
            if (d > d3) {
                if (d > d2) {
                    p3 = p2;
                    d3 = d2;
                    if (d > d1) {
                        p2 = p1;
                        d2 = d1;
                        p1 = planes[i];
                        d1 = d;
                    } else {
                        p2 = planes[i];
                        d2 = d;
                    }
                } else {
                    p3 = planes[i];
                    d3 = d;
                }
            }
        }

        // No plane has the point in front of it, so the position is left unchanged.
        if (d1 == 0f) {
            return currentOrderResult;
        }
        if (d2 == 0f) {
            // Only one plane is violated, so the point moves along that plane's normal by its
            // distance onto the plane.
            return currentOrderResult - d1 * p1.normal;
        }
        if (d3 == 0f) {
            // Two planes are violated. The third plane passes through the point and is
            // perpendicular to both normals, so the three-plane intersection is the nearest point
            // on the line shared by p1 and p2.
            p3 = new Plane(Vector3.Cross(p1.normal, p2.normal).normalized, currentOrderResult);
        }

        Vector3 intersectionPoint;
        if (PlaneUtility.TryGetIntersectionOf(p1, p2, p3, out intersectionPoint)) {
            return intersectionPoint;
        }
        // Three planes gave no single intersection, so the two-plane construction is tried
        // instead. When d3 is 0 that construction was already tried, so it is skipped.
        if (d3 > 0f) {
            p3 = new Plane(Vector3.Cross(p1.normal, p2.normal).normalized, currentOrderResult);
            if (PlaneUtility.TryGetIntersectionOf(p1, p2, p3, out intersectionPoint)) {
                return intersectionPoint;
            }
        }
        // Last resort when p1 and p2 also give no intersection: the point is projected onto the
        // farthest plane alone.
        return currentOrderResult - d1 * p1.normal;
    }
}
