/*
 * Empties voxels whose spherical neighbourhood is too sparse, judged either by a count of solid
 * voxels or by a density, both measured against the single minimum field. Voxels are listed during
 * the scan and cleared together afterwards, so removals never affect neighbourhoods tested in the
 * same run.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RemoveIsolatedVoxelsSvoProcess : SvoProcess {

    [Header("Parameters")]
    public float radius = .5f;
    public bool radiusInVoxels;
    public Mode mode;
    public float minimum = 0.1f;

    public RemoveIsolatedVoxelsSvoProcess() : base() { }

    protected override void CopyParametersTo(SvoProcess process) {
        RemoveIsolatedVoxelsSvoProcess other = (RemoveIsolatedVoxelsSvoProcess)process;

        other.radius = radius;
        other.radiusInVoxels = radiusInVoxels;
        other.mode = mode;
        other.minimum = minimum; 
    }
    public override IEnumerator ApplyTo(UndoableVoxelsEditor target) {

        SparseVoxelOctree svo = target.Svo;

        List<vec3i> voxelsToRemove = new List<vec3i>();
        if (mode == Mode.VoxelCount) {

            // The threshold is floored in count mode: a minimum of 3.7 becomes 3, so a voxel is
            // removed when fewer than 3 solid voxels lie in its sphere.
            int minVoxelCount = Mathf.FloorToInt(minimum);
            foreach (var voxel in SvoUtility.GetVoxels(svo, true)) {

                int count = SvoUtility.GetSolidVoxelCountIn(svo, SvoUtility.GetVoxelsSphere(svo, voxel, radius, radiusInVoxels));
                if (count < minVoxelCount) {
                    voxelsToRemove.Add(voxel);
                }
            }
        } else {
            foreach (var voxel in SvoUtility.GetVoxels(svo, true)) {

                if (SvoUtility.GetDensityIn(svo, SvoUtility.GetVoxelsSphere(svo, voxel, radius, radiusInVoxels)) < minimum) {
                    voxelsToRemove.Add(voxel);
                }
            }
        }

        target.SetAll(voxelsToRemove, false);
        yield break;
    }

    public enum Mode {
        Density, VoxelCount
    }
}
