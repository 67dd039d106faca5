/*
 * Grows or erodes the solid volume by a radius whose sign picks the direction: a positive radius
 * fills, a negative one empties, and zero changes nothing. Around every border voxel on the
 * affected side, each voxel in the sphere whose state differs from the goal is collected, and then
 * all of them are set at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ShrinkOrFattenSvoProcess : SvoProcess {

    [Header("Parameters")]
    public float radius = .5f;
    public bool radiusInVoxels;

    public ShrinkOrFattenSvoProcess() : base() { }

    protected override void CopyParametersTo(SvoProcess process) {
        ShrinkOrFattenSvoProcess other = (ShrinkOrFattenSvoProcess)process;

        other.radius = radius;
        other.radiusInVoxels = radiusInVoxels;
    }

    public override IEnumerator ApplyTo(UndoableVoxelsEditor target) {

        SparseVoxelOctree svo = target.Svo;

        float radius = this.radius;

        if (radius == 0) {
            yield break;
        }

        bool fill = radius > 0;
        if (!fill) {
            radius = -radius;
        }

        // get voxels to set
        List<vec3i> toSet = new List<vec3i>();
        foreach (var voxel in SvoUtility.GetBorderVoxels(svo, fill)) {

            foreach (var around in SvoUtility.GetVoxelsSphere(svo, voxel, radius, radiusInVoxels)) {

                if (SvoUtility.Get(svo, around) != fill) {
                    // A voxel reached from several border voxels can be listed more than once;
                    // setting it twice leaves the same state.
                    toSet.Add(around);
                }
            }
        }

        target.SetAll(toSet, fill);
    }
}
