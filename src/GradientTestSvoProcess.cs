/*
 * Removes solid voxels according to the direction of the local density gradient. For each solid
 * voxel, a sphere centred on it is sampled for the gradient, either in an optional separate source
 * octree or in the target itself. Weak gradients are skipped, and the rest are compared with a
 * reference direction. Matching voxels are gathered first and emptied together afterwards, so
 * removals do not change gradients measured later in the same pass.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GradientTestSvoProcess : SvoProcess {

    [Header("Parameters")]
    public float radius = 1;
    public bool radiusInVoxels;
    [Range(0, 1), Tooltip("voxels with shorter gradients won't change")]
    public float minGradientMagnitude = 0.1f;
    public Mode mode = Mode.RemoveColinear;
    public Vector3 direction = Vector3.down;
    public bool bidirectional = true;
    public float angleThreshold = 45;

    [Header("Gradient source (optional)")]
    public SvoFilter gradientSource;

    [Header("Debug")]
    public bool displayRemovedVoxels = true;
    public Color removedVoxelsColor = Color.red;
    public float duration = 10f;
    public bool depthTest = true;

    public GradientTestSvoProcess() : base() { }

    protected override void CopyParametersTo(SvoProcess process) {

        GradientTestSvoProcess other = (GradientTestSvoProcess)process;

        other.radius = radius;
        other.radiusInVoxels = radiusInVoxels;
        other.minGradientMagnitude = minGradientMagnitude;
        other.direction = direction;
        other.bidirectional = bidirectional;
        other.mode = mode;
        other.angleThreshold = angleThreshold;
        other.displayRemovedVoxels = displayRemovedVoxels;
        other.removedVoxelsColor = removedVoxelsColor;
        other.duration = duration;
        other.depthTest = depthTest;
        other.gradientSource = gradientSource;
    }

    public override IEnumerator ApplyTo(UndoableVoxelsEditor target) {

        var svo = target.Svo;

        // The target is used when no source filter is set or when the filter's shared octree is
        // null.
        SparseVoxelOctree gradientSource = this.gradientSource != null ? this.gradientSource.SharedSvo : svo;
        if (gradientSource == null) {
            gradientSource = svo;
        }

        // normalize direction
        Vector3 dir = direction.normalized;

        float minGradientMagnitude2 = minGradientMagnitude * minGradientMagnitude;
        float cosAngleThreshold = Mathf.Cos(angleThreshold * Mathf.Deg2Rad);

        bool removeCollinear = mode == Mode.RemoveColinear;

        VoxelsSphere sphere = SvoUtility.GetVoxelsSphere(svo, default(vec3i), radius, radiusInVoxels);

        List<vec3i> voxelsToEmpty = new List<vec3i>();
        foreach (var voxel in SvoUtility.GetSolidVoxels(svo)) {

            sphere.center = voxel;

            Vector3 gradient = SvoUtility.GetGradientInSphere(gradientSource, sphere);

            float gradientMagnitude2 = gradient.sqrMagnitude;
            // The magnitude is compared squared, so no square root is taken for skipped voxels;
            // the root is computed only for the survivors, to normalize them.
            if (gradientMagnitude2 < minGradientMagnitude2) continue;

            gradient = gradient / Mathf.Sqrt(gradientMagnitude2);

            float cosAngle = Vector3.Dot(dir, gradient);
            // Bidirectional mode treats opposite directions as the same axis.
            if (bidirectional && cosAngle < 0) cosAngle = -cosAngle;

            // The comparison binds before ==, so a voxel is removed when being within the
            // threshold matches the mode. With 45 degrees the cosine limit is about 0.707, so a
            // gradient exactly along direction (cosine 1) is removed in RemoveColinear and kept in
            // RemoveNonColinear.
            if (cosAngle > cosAngleThreshold == removeCollinear) {
                voxelsToEmpty.Add(voxel);
            }
        }

        EmptyVoxels(target, voxelsToEmpty, displayRemovedVoxels, removedVoxelsColor, duration, depthTest);
        yield break;
    }

    public enum Mode {
        RemoveColinear, RemoveNonColinear
    }
}
