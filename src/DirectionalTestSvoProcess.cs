/*
 * Empties solid voxels whose neighbourhood is not line-like. For each solid voxel, principal
 * component analysis runs over the solid voxels within a sphere around it. The voxel is marked
 * when the second eigenvalue divided by the first exceeds the squared deviation ratio. Marked
 * voxels are collected first and emptied in one call, so every test reads the original octree. A
 * garbage collection is forced every 50 voxels.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DirectionalTestSvoProcess : SvoProcess
{
    private const int VoxelsToTreatBeforeGarbageCollection = 50;

    [HeaderAttribute("Parameters")]
    public float radius = 1f;
    [Range(0, 1f)]
    public float maxDeviationRatio = 0.5f;
    public bool radiusInVoxels = false;
    [HeaderAttribute("Debug")]
    public bool displayRemovedVoxels = true;
    public bool displayEigenVectors;
    public Color removedVoxelsColor = Color.red;
    public float duration = 10f;
    public bool depthTest = true;

    private Color[] colors = new Color[] { Color.red, Color.green, Color.blue };

    protected override void CopyParametersTo(SvoProcess process)
    {
        DirectionalTestSvoProcess p = (DirectionalTestSvoProcess)process;
        p.radius = radius;
        p.radiusInVoxels = radiusInVoxels;
        p.maxDeviationRatio = maxDeviationRatio;
        p.displayRemovedVoxels = displayRemovedVoxels;
        p.removedVoxelsColor = removedVoxelsColor;
        p.displayEigenVectors = displayEigenVectors;
        p.duration = duration;
        p.depthTest = depthTest;
    }

    public override IEnumerator ApplyTo(UndoableVoxelsEditor target)
    {
        SparseVoxelOctree svo = target.Svo;
        // The deviation ratio is squared because it is compared against a ratio of eigenvalues. A
        // ratio of 0.5 gives 0.25, so eigenvalues of 4 and 1.2 (ratio 0.3) cause the voxel to be
        // emptied.
        float maxDistanceSquare = maxDeviationRatio * maxDeviationRatio;

        BetterList<Vector3> points = new BetterList<Vector3>();
        Vector3 eigenCenter; float[] eigenValues; Vector3[] eigenVectors;
        int gcRemaining = VoxelsToTreatBeforeGarbageCollection;

        // Test points
        List<vec3i> voxelsToEmpty = new List<vec3i>();
        foreach (vec3i v in SvoUtility.GetVoxels(svo, true))
        {
            points.Clear();
            foreach (vec3i v2 in SvoUtility.GetVoxelsSphere(svo, v, radius, radiusInVoxels))
            {
                if (SvoUtility.Get(svo, v2))
                {
                    points.Add(new Vector3(v2.x, v2.y, v2.z));
                }
            }
            PrincipalComponentAnalysis.Analyse(points, out eigenCenter, out eigenValues, out eigenVectors);
            // A flatter or rounder neighbourhood has a larger second eigenvalue relative to the
            // first, which pushes the ratio over the threshold.
            if (eigenValues[1] / eigenValues[0] > maxDistanceSquare)
            {
                voxelsToEmpty.Add(v);
            }

            // Garbage collect
            gcRemaining--;
            if (gcRemaining <= 0)
            {
                System.GC.Collect();
                gcRemaining = VoxelsToTreatBeforeGarbageCollection;
            }
        }

        // Empty voxels
        EmptyVoxels(target, voxelsToEmpty, displayRemovedVoxels, removedVoxelsColor, duration, depthTest);
        yield break;
    }
}
