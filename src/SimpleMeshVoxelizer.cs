using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Class made to convert a mesh to an SVO tree: the mesh triangles are rasterized column by column on the XZ plane,
/// and each column is filled along the Y axis between the mesh borders. Works for volumetric, closed meshes.
/// </summary>
public class SimpleMeshVoxelizer : MeshVoxelizer
{
    /// <summary>
    /// Resulting SVO max tree depth.
    /// </summary>
    public int maxDepth;

    /// <summary>
    /// SVO grid resolution.
    /// </summary>
    public float voxelsPerUnit;

    /// <summary>
    /// <c>true</c> to voxelize in the result SVO (which will be modified), <c>false</c> to create a new result SVO every time.
    /// </summary>
    public bool recycleResultSvo = true;

    /// <summary>
    /// Fill the parts of the mesh that are over the object height. This can be set to <c>false</c> for the voxelization of flat objects
    /// like ground/terrain/decal, but do not set this to <c>false</c> for any other object or you will encounter issues.
    /// </summary>
    public bool fillOver = true;

    /// <summary>
    /// Fill the parts of the mesh that are under the object height. This can be set to <c>false</c> for the voxelization of flat objects
    /// like ground/terrain/decal, but do not set this to <c>false</c> for any other object or you will encounter issues.
    /// </summary>
    public bool fillUnder = true;

    /// <summary>
    /// Widens each triangle's bounding box in the iterator so that integer cells on its edges are
    /// tested; also the tolerance on a mesh width of a whole even number of voxels.
    /// </summary>
    private const float epsilon = 0.01f;

    protected override SparseVoxelOctree InternalVoxelize(IMesh mesh)
    {
        DateTime t0 = DateTime.Now;
        Debug.Log("[SimpleMeshVoxelize] Start voxelizing");

        // Create/recycle SVO
        SparseVoxelOctree svo = recycleResultSvo ? resultSvo : null;
        if (svo == null)
        {
            svo = ScriptableObject.CreateInstance<SparseVoxelOctree>();
        }
        svo.VoxelsPerUnit = voxelsPerUnit;

        // Fill empty SVO if mesh is null
        if (mesh == null)
        {
            svo.Create(vec3i.zero, maxDepth, voxelsPerUnit, Vector3.zero);
            svo.name = "Voxelized Mesh";
            return svo;
        }

        // Init borders buffers for further calculation
        svo.name = "Voxelized " + (!string.IsNullOrEmpty(mesh.Name) ? mesh.Name : "Mesh");
        Bounds meshBounds = mesh.Bounds;
        Vector3 meshBoundsSize = meshBounds.size;
        float voxelLength = 1 / voxelsPerUnit;
        // Edge length of one top-level cell in mesh units. For example, voxelsPerUnit 4 and
        // maxDepth 3 give 8 * 0.25 = 2.
        float maxDepthVoxelLength = (1 << maxDepth) * voxelLength;
        float maxDepthVoxelsPerUnit = 1 / maxDepthVoxelLength;
        // Top-level cells per axis, with one voxel of margin on each side. For example, a size of
        // 3 gives ceil(0.5 * (3 + 0.5)) = 2.
        vec3i xyzVoxlesCount = new vec3i(
            Mathf.CeilToInt(maxDepthVoxelsPerUnit * (meshBoundsSize.x + 2 * voxelLength)),
            Mathf.CeilToInt(maxDepthVoxelsPerUnit * (meshBoundsSize.y + 2 * voxelLength)),
            Mathf.CeilToInt(maxDepthVoxelsPerUnit * (meshBoundsSize.z + 2 * voxelLength)));
        Vector3 svoBounds = 0.5f * maxDepthVoxelLength * new Vector3(xyzVoxlesCount.x, xyzVoxlesCount.y, xyzVoxlesCount.z);
        // Moves the mesh center to the center of the SVO box, which is a sample position (samples are taken at integer
        // positions of the SVO space). Along an axis where the mesh is a whole even number of voxels wide, as the export
        // of a voxel model can be, its faces would then lie on sample rows, so it is moved half a voxel further.
        Func<float, float> evenWidthShift = size => Mathf.Abs(0.5f * voxelsPerUnit * size - Mathf.Round(0.5f * voxelsPerUnit * size)) < epsilon ? 0.5f * voxelLength : 0;
        Vector3 boundsOffset = svoBounds - meshBounds.center
            + new Vector3(evenWidthShift(meshBoundsSize.x), evenWidthShift(meshBoundsSize.y), evenWidthShift(meshBoundsSize.z));
        if (fillUnder != fillOver)
        {
            // In single-sided fill, the mesh sits flat on the bottom (fillUnder) or the top of the
            // SVO, so the filled side reaches the box edge.
            boundsOffset.y = fillUnder ? -meshBounds.min.y : maxDepthVoxelLength * xyzVoxlesCount.y - meshBounds.max.y;
        }
        float voxelsPerMeshUnit = voxelsPerUnit;
        Matrix4x4 meshSpaceToSvoSpace = Matrix4x4.TRS(voxelsPerMeshUnit * boundsOffset, Quaternion.identity,
                                         new Vector3(voxelsPerMeshUnit, voxelsPerMeshUnit, voxelsPerMeshUnit));
        // Leaf voxels per top-level cell along each axis.
        int resultSvoDim = 1 << maxDepth;
        vec3i resultSvoXyzVoxlesCount = new vec3i(
            resultSvoDim * xyzVoxlesCount.x, resultSvoDim * xyzVoxlesCount.y, resultSvoDim * xyzVoxlesCount.z);
        List<Border>[,] bordersListsMatrix = GenerateBorders(mesh, resultSvoXyzVoxlesCount.x, resultSvoXyzVoxlesCount.z, meshSpaceToSvoSpace);

        // Fill voxels
        DateTime t1 = DateTime.Now;
        Debug.Log("[SimpleMeshVoxelize] Start filling voxels (" + (t1 - t0).TotalMilliseconds.ToString("n0") + " ms)");
        // Reverses the offset and shifts by half a voxel, so that voxel indices map back to mesh
        // space at voxel centers.
        Vector3 pivotOffset = -(boundsOffset + 0.5f * new Vector3(voxelLength, voxelLength, voxelLength));
        svo.Create(xyzVoxlesCount, maxDepth, voxelsPerUnit, pivotOffset);
        for (int x = resultSvoXyzVoxlesCount.x - 1; x >= 0; x--)
        {
            for (int z = resultSvoXyzVoxlesCount.z - 1; z >= 0; z--)
            {
                List<Border> borders = bordersListsMatrix[x, z];
                if (borders == null)
                {
                    continue;
                }
                int count = borders.Count;
                if (count > 1)
                {
                    // Borders have to be in ascending y order for the inside/outside scan that
                    // follows.
                    borders.Sort((Border b1, Border b2) => { return b1.y.CompareTo(b2.y); });
                }
                // The column starts inside only with fillUnder, so everything below the first top
                // border gets filled.
                bool isInside = fillUnder;
                float yMin = 0;
                for (int i = 0; i < count; i++)
                {
                    Border border = borders[i];
                    if (isInside && border.topBorder)
                    {
                        // Fills from above the previous border up to this top border. Ceil and
                        // floor keep only whole voxels within that span.
                        FillColumn(svo, x, z, Mathf.CeilToInt(yMin), Mathf.FloorToInt(border.y));
                    }
                    yMin = border.y;
                    isInside = !border.topBorder;
                }
                // Count is at least 1 here, because lists are only created when a border is added.
                if (fillOver && !borders[count - 1].topBorder)
                {
                    FillColumn(svo, x, z, Mathf.CeilToInt(yMin), resultSvoXyzVoxlesCount.y - 1);
                }
            }
        }
        DateTime t2 = DateTime.Now;
        Debug.Log("[SimpleMeshVoxelize] Voxelization DONE (" + (t2 - t1).TotalMilliseconds.ToString("n0") + " ms)");
        return svo;
    }

    #region Private

    void FillColumn(SparseVoxelOctree svo, int x, int z, int yMin, int yMax)
    {
        for (int y = yMin; y <= yMax; y++)
        {
            svo.Set(x, y, z, true);
        }
    }

    /// <summary>
    /// Generates a matrix that for each column of an SVO tree at given resolution, flags the Y position where the mesh
    /// crosses.
    /// </summary>
    /// <param name="mesh">Polygon list</param>
    /// <param name="xLength">SVO x resolution</param>
    /// <param name="zLength">SVO z resolution</param>
    /// <param name="meshSpaceToSvoSpace">Transform from mesh space to SVO voxel space.</param>
    /// <returns>The border lists indexed by [x, z] column.</returns>
    List<Border>[,] GenerateBorders(IMesh mesh, int xLength, int zLength, Matrix4x4 meshSpaceToSvoSpace)
    {
        Vector3[] vertices = mesh.Vertices;
        int[] triangles = mesh.Triangles;
        List<Border>[,] bordersListsMatrix = new List<Border>[xLength, zLength];

        // Put voxels data from mesh
        int count = triangles.Length;
        for (int i = 0; i < count; i += 3)
        {
            // Transform triangle vertices to svo space
            Vector3 v0 = vertices[triangles[i]];
            Vector3 v1 = vertices[triangles[i + 1]];
            Vector3 v2 = vertices[triangles[i + 2]];
            v0 = meshSpaceToSvoSpace.MultiplyPoint(v0);
            v1 = meshSpaceToSvoSpace.MultiplyPoint(v1);
            v2 = meshSpaceToSvoSpace.MultiplyPoint(v2);

            // Check triangle is facing up or down (vertical triangles are ignored)
            Vector3 normal = Vector3.Cross(v1 - v0, v2 - v0);
            normal.Normalize();
            // Exactly vertical triangles add no border; nearly vertical ones give very large
            // slopes, which the Y clamp keeps in range.
            if (normal.y == 0)
            {
                continue;
            }
            bool isUpFacing = normal.y > 0;

            // Calculate the triangle plane equation: y = yb + xa * x + za * z
            Vector3 xn = Vector3.Cross(normal, Vector3.forward).normalized;
            Vector3 zn = Vector3.Cross(Vector3.right, normal).normalized;
            float xa = xn.y / xn.x;
            float za = zn.y / zn.z;
            float yb = v0.y - (xa * v0.x + za * v0.z);
            
            // Y range of the triangle
            float yMin = Mathf.Min(v0.y, v1.y, v2.y);
            float yMax = Mathf.Max(v0.y, v1.y, v2.y);

            // Fill flags in border lists, iterating the triangle in a consistent winding order
            var triangleVertexIterator = isUpFacing ? IterateTriangle(v0.xz(), v1.xz(), v2.xz())
                                                    : IterateTriangle(v2.xz(), v1.xz(), v0.xz());
            while (triangleVertexIterator.MoveNext())
            {
                vec2<int> xz = triangleVertexIterator.Current;
                // The clamp holds the extrapolated height within the triangle's own y range for
                // cells at the edge.
                float y = Mathf.Clamp(yb + xa * xz.x + za * xz.y, yMin, yMax);
                AddBorder(bordersListsMatrix, xz, y, isUpFacing);
            }
        }
        return bordersListsMatrix;
    }

    List<Border> GetList(List<Border>[,] borders, vec2<int> xz)
    {
        List<Border> borderList = borders[xz.x, xz.y];
        if (borderList == null)
        {
            borders[xz.x, xz.y] = borderList = new List<Border>();
        }
        return borderList;
    }

    void AddBorder(List<Border>[,] borders, vec2<int> xz, float y, bool topBorder)
    {
        GetList(borders, xz).Add(new Border(y, topBorder));
    }

    /// <summary>
    /// Iterates the integer positions that lie inside a 2D triangle.
    /// </summary>
    /// <param name="v0">First vertex</param>
    /// <param name="v1">Second vertex</param>
    /// <param name="v2">Third vertex</param>
    /// <returns>The integer positions inside the triangle.</returns>
    private System.Collections.Generic.IEnumerator<vec2<int>> IterateTriangle(Vector2 v0, Vector2 v1, Vector2 v2)
    {
        // These are integer bounds only; the half-plane tests do the exact selection.
        int xMin = Mathf.FloorToInt(Mathf.Min(v0.x - epsilon, v1.x - epsilon, v2.x - epsilon));
        int xMax = Mathf.CeilToInt(Mathf.Max(v0.x + epsilon, v1.x + epsilon, v2.x + epsilon));
        int yMin = Mathf.FloorToInt(Mathf.Min(v0.y - epsilon, v1.y - epsilon, v2.y - epsilon));
        int yMax = Mathf.CeilToInt(Mathf.Max(v0.y + epsilon, v1.y + epsilon, v2.y + epsilon));
        Vector2 n0, n1, n2;
        float d0, d1, d2;
        GetSideNormalAndDelta(v0, v1, out n0, out d0);
        GetSideNormalAndDelta(v1, v2, out n1, out d1);
        GetSideNormalAndDelta(v2, v0, out n2, out d2);
        for (int x = xMin; x <= xMax; x++)
        {
            for (int y = yMin; y <= yMax; y++)
            {
                Vector2 xy = new Vector2(x, y);
                if (IsInside(xy, n0, d0) && IsInside(xy, n1, d1) && IsInside(xy, n2, d2))
                {
                    yield return new vec2<int>(x, y);
                }
            }
        }
    }

    /// <summary>
    /// Edge normal and offset such that points inside, for the winding used, give a result of zero
    /// or less. The offset is taken at the edge's middle, so the neighbouring triangle, which walks the
    /// same edge the other way, gets exactly the opposite result and a point on it is never refused by both.
    /// </summary>
    void GetSideNormalAndDelta(Vector2 v0, Vector2 v1, out Vector2 normal, out float delta)
    {
        normal = new Vector2(v0.y - v1.y, v1.x - v0.x).normalized;
        delta = -Vector2.Dot(normal, 0.5f * (v0 + v1));
    }

    bool IsInside(Vector2 point, Vector2 sideNormal, float sideDelta)
    {
        // Points exactly on an edge count as inside, so cells shared by neighbouring triangles may
        // get borders from both.
        return Vector2.Dot(point, sideNormal) + sideDelta <= Mathf.Epsilon;
    }


    private class Border
    {
        public float y;
        public bool topBorder;

        public Border(float y, bool topBorder)
        {
            this.y = y;
            this.topBorder = topBorder;
        }
    }

    #endregion
}
