/*
 * Rasterizes a triangle with integer corners into voxels, and provides a component that draws that
 * triangle into an octree. The enumerator projects the triangle onto the two axes where its normal
 * is smallest. It sorts the corners along the first of them and walks two 2D edge lines to find
 * the span along the second axis for each slice. Each voxel's third coordinate comes from the
 * plane equation, rounded. VoxelsTriangleTest redraws the triangle on start and on play-mode
 * inspector edits, and its gizmos draw the triangle's outline.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class VoxelsTriangle : IEnumerable<vec3i>
{
    private vec3i v0;
    private vec3i v1;
    private vec3i v2;

    public VoxelsTriangle(vec3i v0, vec3i v1, vec3i v2)
    {
        this.v0 = v0;
        this.v1 = v1;
        this.v2 = v2;
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    public IEnumerator<vec3i> GetEnumerator()
    {
        // Get the parameters locally to avoid property calls in our queries
        vec3i v0 = this.v0, v1 = this.v1, v2 = this.v2;

        // Compute (local) bounding box
        vec3i min = new vec3i(
            Mathf.Min(v0.x, v1.x, v2.x),
            Mathf.Min(v0.y, v1.y, v2.y),
            Mathf.Min(v0.z, v1.z, v2.z));
        vec3i max = new vec3i(
            Mathf.Max(v0.x, v1.x, v2.x),
            Mathf.Max(v0.y, v1.y, v2.y),
            Mathf.Max(v0.z, v1.z, v2.z));

        // Get main axis
        vec3i normal = vec3i.Cross(v1 - v0, v2 - v0);
        vec3i absNormal = vec3i.Abs(normal);
        int mainAxis = 0;
        // mainAxis ends on the smallest absolute normal component and axis2 on the largest, so the
        // scan covers the plane of the two smaller components. For example, a normal of (0,0,5)
        // keeps mainAxis 0 on the tie, giving axis1 = 1 and axis2 = 2.
        if (absNormal.y < absNormal[mainAxis]) mainAxis = 1;
        if (absNormal.z < absNormal[mainAxis]) mainAxis = 2;
        int axis1 = (mainAxis + 1) % 3, axis2 = (mainAxis + 2) % 3;
        if (absNormal[axis2] < absNormal[axis1])
        {
            int axis = axis1;
            axis1 = axis2;
            axis2 = axis;
        }

        // Sort vertices
        vec3i tmp;
        if (v1[mainAxis] < v0[mainAxis])
        {
            tmp = v0;
            v0 = v1;
            v1 = tmp;
        }
        if (v2[mainAxis] < v1[mainAxis])
        {
            if (v2[mainAxis] < v0[mainAxis])
            {
                tmp = v2;
                v2 = v1;
                v1 = v0;
                v0 = tmp;
            }
            else
            {
                tmp = v2;
                v2 = v1;
                v1 = tmp;
            }
        }

        // Edges
        bool canChangeEdge0 = true;
        vec2i p0 = new vec2i(v0[mainAxis], v0[axis1]);
        vec2i p1 = new vec2i(v1[mainAxis], v1[axis1]);
        vec2i p2 = new vec2i(v2[mainAxis], v2[axis1]);
        IEnumerator<vec2i> edge0, edge1;
        // When v0 and v1 start on the same slice, both edges run to v2 and no switch is needed.
        // Otherwise edge0 covers v0 to v1 and is later replaced by v1 to v2, while edge1 spans v0
        // to v2.
        if (v0[mainAxis] == v1[mainAxis])
        {
            edge0 = new PointLine2D(p0, p2).GetEnumerator();
            edge1 = new PointLine2D(p1, p2).GetEnumerator();
            canChangeEdge0 = false;
        }
        else
        {
            edge0 = new PointLine2D(p0, p1).GetEnumerator();
            edge1 = new PointLine2D(p0, p2).GetEnumerator();
        }
        // Primes each edge so Current holds its first point. The slice loop relies on edge points
        // arriving grouped by their first coordinate in increasing order.
        edge0.MoveNext();
        edge1.MoveNext();

        // Interpolate third axis
        tmp = new vec3i(0, 0, 0);
        tmp[mainAxis] = 1;
        // f0 and f1 give the change in the axis2 coordinate per unit step along mainAxis and
        // axis1, and hBase is the axis2 value where both are zero. A normal of (0,0,5) gives d0 =
        // (0,5,0) and d1 = (-5,0,0), so both slopes are 0 and every voxel takes v0's z.
        vec3i d0 = vec3i.Cross(normal, tmp);
        tmp[mainAxis] = 0;
        tmp[axis1] = 1;
        vec3i d1 = vec3i.Cross(normal, tmp);
        float f0 = d1[axis2] / (float)d1[mainAxis];
        float f1 = d0[axis2] / (float)d0[axis1];
        float hBase = v0[axis2] - v0[mainAxis] * f0 - v0[axis1] * f1;

        // Prepare query
        int min0 = min[mainAxis], max0 = max[mainAxis];
        vec3i result = new vec3i();

        // Iterate main axis
        for (int x0 = min0; x0 <= max0; x0++)
        {
            result[mainAxis] = x0;
            float h0 = hBase + x0 * f0;
            vec2i p;

            // Max along axis 1
            p = edge0.Current;
            int x1Min = p.y, x1Max = x1Min;
            // Consumes edge0 points in this slice. The first point of the next slice stops the
            // loop and stays in Current for the next x0.
            while (edge0.MoveNext())
            {
                p = edge0.Current;
                if (p.x != x0) break;
                int v = p.y;
                if (v < x1Min)
                {
                    x1Min = v;
                }
                else if (v > x1Max)
                {
                    x1Max = v;
                }
            }
            // If edge0 is still in this slice here, it ran out, so the scan continues on the v1 to
            // v2 edge, whose first point lies in this slice.
            if (p.x == x0 && canChangeEdge0)
            {
                canChangeEdge0 = false;
                edge0 = new PointLine2D(p1, p2).GetEnumerator();
                while (edge0.MoveNext())
                {
                    p = edge0.Current;
                    if (p.x != x0) break;
                    int v = p.y;
                    if (v < x1Min)
                    {
                        x1Min = v;
                    }
                    else if (v > x1Max)
                    {
                        x1Max = v;
                    }
                }
            }
            // Min along axis 1
            p = edge1.Current;
            if (p.y < x1Min)
            {
                x1Min = p.y;
            }
            else if (p.y > x1Max)
            {
                x1Max = p.y;
            }
            while (edge1.MoveNext())
            {
                p = edge1.Current;
                if (p.x != x0) break;
                int v = p.y;
                if (v < x1Min)
                {
                    x1Min = v;
                }
                else if (v > x1Max)
                {
                    x1Max = v;
                }
            }

            for (int x1 = x1Min; x1 <= x1Max; x1++)
            {
                result[axis1] = x1;
                float h = h0 + x1 * f1;
                // The third coordinate is rounded to the nearest voxel, giving one voxel per
                // (mainAxis, axis1) pair.
                result[axis2] = Mathf.RoundToInt(h);
                yield return result;
            }
        }
    }
}

public class VoxelsTriangleTest : MonoBehaviour
{
    public SvoFilter target;
    public vec3i v0;
    public vec3i v1;
    public vec3i v2;

    private void Start()
    {
        Test();
    }

    private void OnValidate()
    {
        // OnValidate also runs in edit mode, so redraws are limited to play mode while the
        // component is active.
        if (Application.isPlaying && isActiveAndEnabled)
        {
            Test();
        }
    }

    private void Test()
    {
        SparseVoxelOctree svo = target != null ? target.SharedSvo : null;
        if (svo == null) return;

        // Clears the whole octree first, so only the current triangle remains.
        svo.SetEmpty();
        foreach (var v in new VoxelsTriangle(v0, v1, v2))
        {
            SvoUtility.Set(svo, v, true);
        }
    }

    private void OnDrawGizmos()
    {
        SparseVoxelOctree svo = target != null ? target.SharedSvo : null;
        if (svo == null) return;

        // The corners are mapped through the octree's voxel-to-world matrix, so the outline lines
        // up with the drawn voxels.
        Matrix4x4 m = SvoUtility.GetVoxelsToWorldSpaceTransformMatrix(svo, target.transform);
        Vector3 wv0 = TransformUtils.TransformPoint(m, v0);
        Vector3 wv1 = TransformUtils.TransformPoint(m, v1);
        Vector3 wv2 = TransformUtils.TransformPoint(m, v2);

        Gizmos.color = Color.blue;
        Gizmos.DrawLine(wv0, wv1);
        Gizmos.DrawLine(wv1, wv2);
        Gizmos.DrawLine(wv0, wv2);
    }
}
