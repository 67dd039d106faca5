/*
 * Empties the target's shared octree and fills it with the inspector polygon's points at z = 0, on
 * Start and on inspector edits during play. Fewer than three vertices or no octree leaves the
 * octree untouched.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class ConvexPolygonPoints2DTest : MonoBehaviour
{
    public SvoFilter target;
    public List<vec2i> vertices = new List<vec2i>();

    void Start()
    {
        Test();
    }

    void OnValidate()
    {
        if (Application.isPlaying && isActiveAndEnabled)
        {
            Test();
        }
    }

    void Test()
    {
        if (vertices.Count < 3)
        {
            return;
        }
        SparseVoxelOctree svo = target != null ? target.SharedSvo : null;
        if (svo == null)
        {
            return;
        }

        svo.SetEmpty();
        foreach (vec2i point in new ConvexPolygonPoints2D(vertices))
        {
            svo.Set(point.x, point.y, 0, true);
        }
    }
}
