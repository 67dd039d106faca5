/*
 * Thickens voxel shapes along their local direction. For each solid voxel, the solid voxels within
 * a sphere around it go through principal component analysis. Straight voxel lines are then traced
 * from the voxel to every neighbour lying within maxAngle of the first eigenvector, in either
 * sense. All traced voxels are gathered first and filled in one call at the end, so the scan reads
 * only the original octree. Although it is a coroutine, the whole pass runs before its single
 * yield. A garbage collection is forced every 50 voxels.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DirectionalFattenSvoProcess : SvoProcess
{
    /// <summary>
    /// The number of source voxels processed between forced garbage collections.
    /// </summary>
    private const int VoxelsToTreatBeforeGarbageCollection = 50;

    [HeaderAttribute("Parameters")]
    public float radius = 1f;
    [Range(0, 90f)]
    public float maxAngle = 45;
    public bool radiusInVoxels = false;
    [HeaderAttribute("Debug")]
    public bool displayFilledVoxels;
    public Color filledVoxelsColor = Color.blue;
    public float duration = 10f;
    public bool depthTest = true;

    protected override void CopyParametersTo(SvoProcess process)
    {
        DirectionalFattenSvoProcess p = (DirectionalFattenSvoProcess)process;
        p.radius = radius;
        p.radiusInVoxels = radiusInVoxels;
        p.maxAngle = maxAngle;
        p.displayFilledVoxels = displayFilledVoxels;
        p.filledVoxelsColor = filledVoxelsColor;
        p.duration = duration;
        p.depthTest = depthTest;
    }

    public override IEnumerator ApplyTo(UndoableVoxelsEditor target)
    {
        SparseVoxelOctree svo = target.Svo;
        // The angle limit becomes a cosine threshold: 45 degrees gives about 0.707, 0 accepts only
        // exactly aligned neighbours, and 90 accepts every neighbour.
        float maxAngleDotProduct = Mathf.Cos(maxAngle * Mathf.Deg2Rad);

        BetterList<Vector3> points = new BetterList<Vector3>();
        Vector3 eigenCenter; float[] eigenValues; Vector3[] eigenVectors;
        int gcRemaining = VoxelsToTreatBeforeGarbageCollection;

        // Collect voxels to fill
        HashSet<vec3i> voxelsToFill = new HashSet<vec3i>();
        foreach (vec3i v in SvoUtility.GetVoxels(svo, true))
        {
            points.Clear();
            foreach (vec3i v2 in SvoUtility.GetVoxelsSphere(svo, v, radius, radiusInVoxels))
            {
                if (SvoUtility.Get(svo, v2))
                {
                    points.Add(v2);
                }
            }
            PrincipalComponentAnalysis.Analyse(points, out eigenCenter, out eigenValues, out eigenVectors);
            // The absolute dot product accepts neighbours on both sides of the axis. The voxel
            // itself normalizes to a zero vector and gives a dot product of 0, so it passes only
            // when maxAngle is 90.
            Vector3 eigenVector = eigenVectors[0], center = v;
            foreach (Vector3 p in points)
            {
                if (Mathf.Abs(Vector3.Dot((p - center).normalized, eigenVector)) >= maxAngleDotProduct)
                {
                    foreach (var voxel in new VoxelsLine(v, (vec3i)p))
                    {
                        voxelsToFill.Add(voxel);
                    }
                }
            }

            // Garbage collect
            gcRemaining--;
            if (gcRemaining <= 0)
            {
                System.GC.Collect();
                gcRemaining = VoxelsToTreatBeforeGarbageCollection;
            }
        }

        // Fill voxels
        FillVoxels(target, voxelsToFill, displayFilledVoxels, filledVoxelsColor, duration, depthTest);
        yield break;
    }
}
