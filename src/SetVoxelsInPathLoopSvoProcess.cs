/*
 * Stamps voxels, solid or empty according to setSolid, along a VoxelsPath into an
 * UndoableVoxelsEditor. One point gives a sphere and two points give a capsule. Three or more
 * points give a fan of triangles over the path pushed out along surface normals, with every
 * triangle voxel widened by a sphere of the given radius. Radius and its unit flag notify
 * listeners through events when they are changed via their properties or edited in the inspector.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SetVoxelsInPathLoopSvoProcess : SvoProcess
{
    public bool setSolid;

    public VoxelsPath path;

    #region Parameters

    [SerializeField]
    private float radius;
    [SerializeField]
    private bool radiusInVoxels;
    #endregion

    public float Radius
    {
        get
        {
            return radius;
        }
        set
        {
            // Negative values clamp to 0, so -2 becomes 0. The event fires only when the stored
            // value actually changes.
            if (value < 0f)
                value = 0;
            if (value != radius)
            {
                radius = value;
                onRadiusChange.Invoke(value);
            }
        }
    }

    public bool RadiusInVoxels
    {
        get
        {
            return radiusInVoxels;
        }
        set
        {
            if (value != radiusInVoxels)
            {
                radiusInVoxels = value;
                onRadiusInVoxelsChange.Invoke(value);
            }
        }
    }

    #region Events

    public FloatEvent onRadiusChange = new FloatEvent();
    public BoolEvent onRadiusInVoxelsChange = new BoolEvent();

    #endregion

    #region MonoBehaviour functions

    private void OnValidate()
    {
        // Raises both events again on every inspector edit, since edits to serialized fields
        // bypass the property setters.
        onRadiusChange.Invoke(radius);
        onRadiusInVoxelsChange.Invoke(radiusInVoxels);
    }

    #endregion

    protected override void CopyParametersTo(SvoProcess other)
    {
        if (other is SetVoxelsInPathLoopSvoProcess)
        {
            var o = (SetVoxelsInPathLoopSvoProcess)other;
            // Fields are copied directly, so the copy raises no change events.
            o.path = path;
            o.setSolid = setSolid;
            o.radius = radius;
            o.radiusInVoxels = radiusInVoxels;
        }
    }

    public override IEnumerator ApplyTo(UndoableVoxelsEditor target)
    {
        int pathCoint = path != null ? path.PointCount : 0;
        SparseVoxelOctree svo = target.Svo;
        // When the flag is set, radius is already in voxels; otherwise it is scaled, so 0.5 units
        // at 8 voxels per unit gives 4.
        float radiusInVoxels = this.radiusInVoxels ? radius : (radius * svo.VoxelsPerUnit);
        if (pathCoint >= 3)
        {
            // The sphere's offsets around the origin are built once and added to every triangle
            // voxel below.
            vec3i[] sphereVoxels = CollectionUtils.ToArray<vec3i>(new VoxelsSphere(vec3i.zero, radiusInVoxels));
            List<vec3i> pathPoints = new List<vec3i>(path.Points);
            // Tesselate an inflated version of the path
            {
                for (int i = pathCoint - 1; i >= 0; --i)
                {
                    Vector3 normal = SvoUtility.GetNormalAt(svo, pathPoints[i], 3.5f, true);
                    // Each point moves along its surface normal by 1 + 2 × radius voxels, which is
                    // 9 for a radius of 4. Only the copy in pathPoints moves, not the path itself.
                    pathPoints[i] = pathPoints[i] + (vec3i)((1f + 2f * radiusInVoxels) * normal);
                }
            }
            using (var tris = Tesselate(pathPoints))
                while (tris.MoveNext())
                {
                    var t = tris.Current;
                    foreach (var vox in new VoxelsTriangle(t.v0, t.v1, t.v2))
                    {
                        for (int i = sphereVoxels.Length - 1; i >= 0; i--)
                        {
                            // Overlapping spheres reach many voxels more than once, and target.Set
                            // is simply called again for them.
                            target.Set(vox + sphereVoxels[i], setSolid);
                        }
                    }
                }
        }
        else if (pathCoint == 2)
        {
            foreach (var vox in new VoxelsCapsule(path.GetPoint(0), path.GetPoint(1), radiusInVoxels))
            {
                target.Set(vox, setSolid);
            }
        }
        else if (pathCoint == 1)
        {
            foreach (var vox in new VoxelsSphere(path.GetPoint(0), radiusInVoxels))
            {
                target.Set(vox, setSolid);
            }
        }
        // All voxels are set before the first MoveNext returns, and the enumerator yields nothing.
        yield break;
    }

    private struct Triangle
    {
        public vec3i v0, v1, v2;
        public Triangle(vec3i v0, vec3i v1, vec3i v2)
        {
            this.v0 = v0;
            this.v1 = v1;
            this.v2 = v2;
        }
    }

    /// <summary>
    /// Calculates the tesselation of the given path.
    /// </summary>
    private IEnumerator<Triangle> Tesselate(IList<vec3i> path)
    {
        // Walks inward from both ends, pairing points start-1 and start with end and end+1 into a
        // quad that is split into four triangles around its average point. Six points give the
        // quads p0,p1,p4,p5 and p1,p2,p3,p4. Five points give one quad and then the closing
        // triangle p1,p3,p2.
        int start = 1; // Avoid repeating first point
        int end = path.Count - 2; // Avoid reapting last point
        while (end > start)
        {
            var v0 = path[start - 1];
            var v1 = path[start];
            var v2 = path[end];
            // Because + binds tighter than >>, the following line shifts the whole sum by two.
            var v3 = path[end + 1];
            // Average of vertices
            var mid = v0 + v1 + v2 + v3 >> 2;
            // Add triangles
            yield return new Triangle(v0, v1, mid);
            yield return new Triangle(v1, v2, mid);
            yield return new Triangle(v2, v3, mid);
            yield return new Triangle(v3, v0, mid);
            // Consume (move towards center)
            end--;
            start++;
        }
        // An odd count leaves one middle point. With three points, start and end are both 1 and
        // the only triangle is p0,p2,p1. Even counts end with start past end and add nothing.
        if (end == start)
        {
            // Close the polygon
            var v0 = path[start - 1];
            var v1 = path[end + 1];
            var mid = path[start];
            // Add triangles
            yield return new Triangle(v0, v1, mid);
        }
    }
}
