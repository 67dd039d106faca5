/*
 * Builds distance-weighted sphere kernels and uses them to measure the weighted share of solid
 * voxels around a voxel. Kernel weights fall with squared distance as 1 / (strength + d² / r²):
 * with radius 2 and strength 2, the centre gets 0.5 and a point 2 voxels out gets 1/3.
 */
using System.Collections.Generic;
using UnityEngine;

public static class VoxelsBlur {

    public static float GetGrayZone(float blurStrength) {
        // Strength 2 gives 0.2 / 5 = 0.04; strength 0 gives 0.2.
        return .2f / (1.0f + 2.0f * blurStrength);
    }

    public static DeltaWeight[] GetSphereDeltaWeights(float voxelsRadius, float blurStrength) {

        float strength = blurStrength;
        float square = 1.0f / (voxelsRadius * voxelsRadius);

        List<DeltaWeight> spoint = new List<DeltaWeight>();

        // get all the points in the sphere and their distances to the center
        foreach (var point in new VoxelsSphere(vec3i.zero, voxelsRadius)) {

            float weight = 1.0f / (strength + square * point.SqrMagnitude);

            spoint.Add(new DeltaWeight(point, weight));
        }

        return spoint.ToArray();
    }

    public struct DeltaWeight {
        public vec3i delta;
        public float weight;

        public DeltaWeight(vec3i delta, float weight) {
            this.delta = delta;
            this.weight = weight;
        }
    }

    public static float GetSolidRatio(SparseVoxelOctree svo, vec3i center, DeltaWeight[] deltaWeights) {
        float solidRatio = 0;
        float weightSum = 0;
        for (int j = deltaWeights.Length - 1; j >= 0; j--) {

            var pos = center + deltaWeights[j].delta;
            float distWeight = deltaWeights[j].weight;
            weightSum += distWeight;

            if (svo.Get(pos.x, pos.y, pos.z)) {
                solidRatio += distWeight;
            }
        }

        // The result lies between 0 and 1 when all weights are positive; an empty kernel leaves
        // both sums at zero and yields NaN.
        return solidRatio / weightSum;
    }
}
