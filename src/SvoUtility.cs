using UnityEngine;
using System.Collections.Generic;

public static class SvoUtility
{
    #region -------- BORDER VOXELS --------
    /// <summary>
    /// Returns the border voxels of the entire svo.
    /// </summary>
    /// <param name="svo">The object to return the border voxels from.</param>
    /// <param name="solidSide">
    /// If true, then this function returns all solid voxels that are next to or above an empty voxel.
    /// If false, then this function return all empty voxels that are next to or above a solid voxel.
    /// </param>
    /// <returns></returns>
    public static SvoBorderVoxels GetBorderVoxels(this SparseVoxelOctree svo, bool solidSide)
    {
        return new SvoBorderVoxels(svo, solidSide, (IEnumerable<vec3i>)null);
    }
    /// <summary>
    /// Returns the border voxels whithin the given chunk.
    /// </summary>
    /// <param name="svo">The object to return the border voxels from.</param>
    /// <param name="chunk">The chunk coordinates.</param>
    /// <param name="solidSide">
    /// If true, then this function returns all solid voxels that are next to or above an empty voxel.
    /// If false, then this function return all empty voxels that are next to or above a solid voxel.
    /// </param>
    /// <returns></returns>
    public static SvoBorderVoxels GetChunkBorderVoxels(this SparseVoxelOctree svo, vec3i chunk, bool solidSide)
    {
        return new SvoBorderVoxels(svo, solidSide, chunk);
    }
    /// <summary>
    /// Returns the border voxels whithin the given chunks.
    /// </summary>
    /// <param name="svo">The object to return the border voxels from.</param>
    /// <param name="chunks">The chunk coordinates to check border voxels from.</param>
    /// <param name="solidSide">
    /// If true, then this function returns all solid voxels that are next to or above an empty voxel.
    /// If false, then this function return all empty voxels that are next to or above a solid voxel.
    /// </param>
    /// <returns></returns>
    public static SvoBorderVoxels GetChunksBorderVoxels(this SparseVoxelOctree svo, IEnumerable<vec3i> chunks, bool solidSide)
    {
        return new SvoBorderVoxels(svo, solidSide, chunks);
    }
    #endregion


    #region -------- VOXELS --------
    public static SvoVoxels GetVoxels(this SparseVoxelOctree svo, bool solidVoxels)
    {
        return new SvoVoxels(svo, solidVoxels, (IEnumerable<vec3i>)null);
    }
    public static SvoVoxels GetSolidVoxels(this SparseVoxelOctree svo)
    {
        return new SvoVoxels(svo, true, (IEnumerable<vec3i>)null);
    }
    public static SvoVoxels GetEmptyVoxels(this SparseVoxelOctree svo)
    {
        return new SvoVoxels(svo, false, (IEnumerable<vec3i>)null);
    }

    public static SvoVoxels GetChunkVoxels(this SparseVoxelOctree svo, vec3i chunk, bool solidVoxels)
    {
        return new SvoVoxels(svo, solidVoxels, chunk);
    }
    public static SvoVoxels GetChunksVoxels(this SparseVoxelOctree svo, IEnumerable<vec3i> chunks, bool solidVoxels)
    {
        return new SvoVoxels(svo, solidVoxels, chunks);
    }
    #endregion

    public static VoxelsSphere GetVoxelsSphere(this SparseVoxelOctree svo, vec3i center, float radius, bool radiusInVoxels)
    {
        if (!radiusInVoxels)
        {
            // The radius is turned from local units into voxel units, e.g. 0.5 at 4 voxels per
            // unit gives 2.
            radius *= svo.VoxelsPerUnit;
        }
        return new VoxelsSphere(center, radius);
    }

    public static vec3i ToVoxelPosition(this SparseVoxelOctree svo, Vector3 localPos)
    {
        // Floor keeps negative coordinates in the right cell, e.g. -0.25 maps to voxel -1, not 0.
        Vector3 voxelPos = svo.VoxelsPerUnit * (localPos - svo.Origin);
        return new vec3i(Mathf.FloorToInt(voxelPos.x), Mathf.FloorToInt(voxelPos.y), Mathf.FloorToInt(voxelPos.z));
    }
    public static Vector3 ToLocalPosition(this SparseVoxelOctree svo, vec3i voxelPos)
    {
        // Returns the voxel centre, which is why 0.5 is added before scaling.
        return svo.Origin + new Vector3(voxelPos.x + 0.5f, voxelPos.y + 0.5f, voxelPos.z + 0.5f) / svo.VoxelsPerUnit;
    }

    public static bool Get(this SparseVoxelOctree svo, vec3i voxel)
    {
        return svo.Get(voxel.x, voxel.y, voxel.z);
    }
    public static bool Set(this SparseVoxelOctree svo, vec3i voxel, bool solid)
    {
        return svo.Set(voxel.x, voxel.y, voxel.z, solid);
    }
    public static bool SetAll(this SparseVoxelOctree svo, IEnumerable<vec3i> voxels, bool solid)
    {
        return SetAll(svo, svo.MaxDepth, voxels, solid);
    }
    /// <summary>
    /// Returns true if any single Set reported a change.
    /// </summary>
    public static bool SetAll(this SparseVoxelOctree svo, int depth, IEnumerable<vec3i> voxels, bool solid)
    {
        bool changed = false;
        foreach (vec3i voxel in voxels)
        {
            changed |= svo.Set(depth, voxel.x, voxel.y, voxel.z, solid);
        }
        return changed;
    }

    #region -------- DEBUG --------
    public static void DebugDrawVoxels(Transform transform, SparseVoxelOctree svo, IEnumerable<vec3i> voxels, Color color, float duration, bool depthTest)
    {
    }
    #endregion

    public static float GetDensityIn(this SparseVoxelOctree svo, IEnumerable<vec3i> voxels)
    {
        int count = 0, solidCount = 0;
        foreach (vec3i voxel in voxels)
        {
            count++;
            if (svo.Get(voxel.x, voxel.y, voxel.z))
            {
                solidCount++;
            }
        }
        // An empty sequence gives 0/0, which is NaN as a float.
        return (float)solidCount / count;
    }
    public static int GetSolidVoxelCountIn(this SparseVoxelOctree svo, IEnumerable<vec3i> voxels)
    {
        int solidCount = 0;
        foreach (vec3i voxel in voxels)
        {
            if (svo.Get(voxel.x, voxel.y, voxel.z))
            {
                solidCount++;
            }
        }
        return solidCount;
    }
    public static Vector3 GetNormalAt(this SparseVoxelOctree svo, vec3i center, float radius, bool radiusInVoxels)
    {
        // Negated because the gradient points toward solid voxels, so the normal points out toward
        // empty space.
        return -GetGradientAt(svo, center, radius, radiusInVoxels).normalized;
    }
    public static Vector3 GetGradientAt(this SparseVoxelOctree svo, vec3i center, float radius, bool radiusInVoxels)
    {
        return GetGradientInSphere(svo, GetVoxelsSphere(svo, center, radius, radiusInVoxels));
    }
    /// <summary>
    /// Per axis, solid (+1) or empty (-1) samples on the positive side add and those on the
    /// negative side subtract, then the sum is averaged. An axis with no samples away from the
    /// centre divides by zero and gives NaN.
    /// </summary>
    public static Vector3 GetGradientInSphere(this SparseVoxelOctree svo, VoxelsSphere sphere)
    {
        vec3i center = sphere.center;
        vec3i sum = new vec3i(0, 0, 0);
        vec3i sampleCount = new vec3i(0, 0, 0);
        foreach (vec3i pos in sphere)
        {
            int value = svo.Get(pos) ? 1 : -1;
            if (pos.x != center.x)
            {
                sampleCount.x++;
                if (pos.x > center.x)
                {
                    sum.x += value;
                }
                else
                {
                    sum.x -= value;
                }
            }
            if (pos.y != center.y)
            {
                sampleCount.y++;
                if (pos.y > center.y)
                {
                    sum.y += value;
                }
                else
                {
                    sum.y -= value;
                }
            }
            if (pos.z != center.z)
            {
                sampleCount.z++;
                if (pos.z > center.z)
                {
                    sum.z += value;
                }
                else
                {
                    sum.z -= value;
                }
            }
        }
        return new Vector3(
            (float)sum.x / sampleCount.x,
            (float)sum.y / sampleCount.y,
            (float)sum.z / sampleCount.z);
    }

    #region -------- RAYCAST --------
    public static bool Raycast(this SparseVoxelOctree svo, Transform transform, Ray worldRay, float worldRayLength, int depth, out vec3i voxel)
    {
        SvoVoxelsRaycast raycast = new SvoVoxelsRaycast(transform, svo, worldRay, worldRayLength, depth);
        IEnumerator<vec3i> it = raycast.GetEnumerator();
        // Only the first voxel hit along the ray is taken; with no hit, voxel is set to (-1, -1,
        // -1).
        if (it.MoveNext())
        {
            voxel = it.Current;
            return true;
        }
        voxel = new vec3i(-1, -1, -1);
        return false;
    }
    public static IEnumerable<vec3i> RaycastAll(this SparseVoxelOctree svo, Transform transform, Ray worldRay, float worldRayLength, int depth)
    {
        return new SvoVoxelsRaycast(transform, svo, worldRay, worldRayLength, depth);
    }
    #endregion

    #region -------- MATRICES --------
    /// <summary>
    /// Returns a matrix that transforms any point from voxel coordinates to local space.
    /// This is an expansion to the ourter bounds of the svo, and all voxels are unit sized in this space.
    /// </summary>
    /// <param name="svo">The object whose matrix to return.</param>
    /// <returns></returns>
    public static Matrix4x4 GetVoxelsToLocalSpaceTransformMatrix(this SparseVoxelOctree svo)
    {
        // Scales unit voxel coordinates by the voxel length and shifts by half a voxel, so integer
        // coordinate v maps to the centre of voxel v.
        float voxelLength = svo.VoxelLength;
        Vector3 invScale = new Vector3(voxelLength, voxelLength, voxelLength);
        Vector3 position = svo.Origin + voxelLength * new Vector3(0.5f, 0.5f, 0.5f);
        return Matrix4x4.TRS(position, Quaternion.identity, invScale);
    }
    public static Matrix4x4 GetVoxelsToWorldSpaceTransformMatrix(this SparseVoxelOctree svo, Transform transform)
    {
        return transform.localToWorldMatrix * GetVoxelsToLocalSpaceTransformMatrix(svo);
    }

    /// <summary>
    /// Returns a matrix that transforms any point from local space to voxel coordinates (voxel center of mass). 
    /// This is the inverse of the return value of GetVoxelsToLocalSpaceTransformMatrix.
    /// </summary>
    /// <param name="svo">The object whose matrix to return.</param>
    /// <returns></returns>
    public static Matrix4x4 GetLocalToVoxelsSpaceTransformMarix(this SparseVoxelOctree svo)
    {
        float voxelsPerUnit = svo.VoxelsPerUnit;
        Vector3 invScale = new Vector3(voxelsPerUnit, voxelsPerUnit, voxelsPerUnit);
        // TRS scales first and then translates, giving voxel = voxelsPerUnit × local −
        // (voxelsPerUnit × Origin + 0.5), which inverts the voxels-to-local matrix.
        Vector3 position = -(voxelsPerUnit * svo.Origin + new Vector3(0.5f, 0.5f, 0.5f));
        return Matrix4x4.TRS(position, Quaternion.identity, invScale);
    }
    public static Matrix4x4 GetWorldToVoxelsSpaceTransformMatrix(this SparseVoxelOctree svo, Transform transform)
    {
        // Goes from world to local space first, then from local to voxel space.
        return GetLocalToVoxelsSpaceTransformMarix(svo) * transform.worldToLocalMatrix;
    }
    #endregion
}
