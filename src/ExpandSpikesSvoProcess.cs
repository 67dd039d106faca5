/*
 * Finds thin, one-sided spikes in the octree and lengthens them. For each voxel, the solid voxels
 * inside a test sphere are gathered, and if there are enough of them and they are dense enough, a
 * principal component analysis supplies an axis. The voxel counts as a spike tip when every
 * neighbour lies within maxAngle of that axis and all of them are on the same side. A voxel line
 * is then traced outward and the spheres around it are collected, and all of them are written in
 * one batch after the scan, so fills never influence later tests in the same run.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ExpandSpikesSvoProcess : SvoProcess {

    const int VoxelsToTreatBeforeGarbageCollection = 50;

    [Header("Test Parameters")]
    public float testRadius = 0.5f;
    public bool testRadiusInVoxels;
    public float minDensity = 0.02f;
    public int minVoxelCount = 3;
    [Range(0, 90)]
    public float maxAngle = 20;
    [Header("Expand Parameters")]
    public float expandDistance;
    public bool expandDistanceInVoxels;
    public float expandRadius;
    public bool expandRadiusInVoxels;
    public bool spikyExpand = true;
    [Header("Debug")]
    public bool displayFilledVoxels = false;
    public Color filledVoxelsColor = Color.blue;
    public float duration = 10f;
    public bool depthTest = true;

    public ExpandSpikesSvoProcess() : base() { }

    protected override void CopyParametersTo(SvoProcess process) {
        ExpandSpikesSvoProcess other = (ExpandSpikesSvoProcess)process;
        other.testRadius = testRadius;
        other.testRadiusInVoxels = testRadiusInVoxels;
        other.minDensity = minDensity;
        other.minVoxelCount = minVoxelCount;
        other.maxAngle = maxAngle;
        other.expandDistance = expandDistance;
        other.expandDistanceInVoxels = expandDistanceInVoxels;
        other.expandRadius = expandRadius;
        other.expandRadiusInVoxels = expandRadiusInVoxels;
        other.spikyExpand = spikyExpand;
        other.displayFilledVoxels = displayFilledVoxels;
        other.filledVoxelsColor = filledVoxelsColor;
        other.duration = duration;
        other.depthTest = depthTest;
    }

    public override IEnumerator ApplyTo(UndoableVoxelsEditor target) {

        SparseVoxelOctree svo = target.Svo;

        // Fewer than two points give no direction to analyse, so lower settings are raised to 2.
        int minVoxels = Mathf.Max(2, minVoxelCount);
        // This is compared against the absolute dot product later; for the default 20 degrees it
        // is about 0.94, so a neighbour more than 20 degrees off the axis breaks isolation.
        float cosMax = Mathf.Cos(maxAngle * Mathf.Deg2Rad);

        float distance = expandDistance;
        if (!expandDistanceInVoxels) {
            distance *= svo.VoxelsPerUnit;
        }
        // The expand distance is now in voxels. This ratio lets the spiky mode shrink the radius
        // linearly along the line: for example, distance 10 and expandRadius 2 give 0.2, so the
        // radius is 1 at 5 voxels along and 0 at the end.
        float radiusFactor = expandRadius / distance;

        var componentVoxels = new BetterList<Vector3>();

        int turnsUntilGC = VoxelsToTreatBeforeGarbageCollection;

        // A set, so a voxel covered by several overlapping spheres is filled only once.
        HashSet<vec3i> toFill = new HashSet<vec3i>();
        foreach (var position in SvoUtility.GetVoxels(svo, true)) {

            componentVoxels.Clear();
            int voxelsInBox = 0;
            foreach (var voxel in SvoUtility.GetVoxelsSphere(svo, position, testRadius, testRadiusInVoxels)) {

                if (SvoUtility.Get(svo, voxel)) {
                    componentVoxels.Add((Vector3)voxel);
                }
                voxelsInBox++;
            }

            // Density is the share of solid voxels among all voxels visited in the sphere; for
            // example, 4 solid out of 33 gives about 0.12, which passes the default 0.02.
            if (componentVoxels.Count < minVoxels || (float)componentVoxels.Count / voxelsInBox < minDensity) {
                continue;
            }

            Vector3 mean;
            float[] values;
            Vector3[] vectors;
            PrincipalComponentAnalysis.Analyse(componentVoxels, out mean, out values, out vectors);

            // The first vector returned by the analysis is used as the spike axis.
            Vector3 v = vectors[0];
            Vector3 pos = (Vector3)position;

            bool isFirst = true;
            bool invert = false;
            bool isIsolated = true;

            for (int i = componentVoxels.Count - 1; i >= 0; i--) {

                Vector3 vec = componentVoxels[i];
                vec3i voxel = (vec3i)vec;
                if (voxel == position) continue;

                Vector3 dir = (vec - pos).normalized;

                float dot = Vector3.Dot(dir, v);

                if (Mathf.Abs(dot) < cosMax) {
                    isIsolated = false;
                    break;
                }
                if (isFirst) {
                    // The first neighbour fixes the side the body lies on. Every later neighbour
                    // must have the same dot sign; otherwise the neighbours surround the voxel and
                    // it is not a tip.
                    invert = dot > 0;
                    isFirst = false;
                } else if ((dot > 0) != invert) {
                    isIsolated = false;
                    break;
                }
            }

            if (isIsolated) {
                float currentRadius = expandRadius;
                // The line heads away from the neighbours: if they lie along +v, invert is true
                // and the end is placed at -distance along v.
                vec3i end = (vec3i)(pos + (invert ? -distance : distance) * v);

                // When rounding puts the end back on the starting voxel, there is no line to
                // trace.
                if (end != position) {
                    foreach (var voxel in new VoxelsLine(position, end)) {

                        if (spikyExpand) {
                            float sqrDistance = ((Vector3)voxel - pos).magnitude;
                            currentRadius = Mathf.Max(0, distance - sqrDistance) * radiusFactor;
                        }
                        foreach (var around in SvoUtility.GetVoxelsSphere(svo, voxel, currentRadius, expandRadiusInVoxels)) {
                            toFill.Add(around);
                        }
                    }
                }
            }

            turnsUntilGC--;
            if (turnsUntilGC <= 0) {
                System.GC.Collect();
                turnsUntilGC = VoxelsToTreatBeforeGarbageCollection;
            }
        }

        FillVoxels(target, toFill, displayFilledVoxels, filledVoxelsColor, duration, depthTest);
        yield break;
    }
}
