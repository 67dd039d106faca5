using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CombinerSvoProcess : SvoProcess
{
    public enum Mode
    {
        Union,
        Intersection,
        SourceMinusResult,
        ResultMinusSource,
    }

    [HeaderAttribute("Second target")]
    public SvoFilter secondTarget;
    [HeaderAttribute("Result target")]
    public SvoFilter resultTarget;
    public bool resultToSharedSvo;
    [HeaderAttribute("Parameters")]
    public Mode mode;

    protected override void CopyParametersTo(SvoProcess other)
    {
        ((CombinerSvoProcess)other).mode = mode;
    }

    public override IEnumerator ApplyTo(UndoableVoxelsEditor target)
    {
        SparseVoxelOctree source = target.Svo;
        // Combines the solid voxels of the source and of the second target by mode, voxel by voxel,
        // into the result target with the source's layout.
        if (resultTarget != null && resultTarget.SharedSvo != source)
        {
            // Both sets are read before the result is cleared, as it may be the second target.
            HashSet<vec3i> voxels = new HashSet<vec3i>(SvoUtility.GetSolidVoxels(source));
            HashSet<vec3i> second = new HashSet<vec3i>();
            if (secondTarget != null && secondTarget.SharedSvo != null)
            {
                second.UnionWith(SvoUtility.GetSolidVoxels(secondTarget.SharedSvo));
            }
            if (mode == Mode.Union) voxels.UnionWith(second);
            else if (mode == Mode.Intersection) voxels.IntersectWith(second);
            else if (mode == Mode.SourceMinusResult) voxels.ExceptWith(second);
            else { second.ExceptWith(voxels); voxels = second; }
            // Falls back to the private copy when the shared octree is absent.
            SparseVoxelOctree resultSvo = resultToSharedSvo ? resultTarget.SharedSvo : resultTarget.SvoCopy;
            if (resultSvo == null)
            {
                resultSvo = resultTarget.SvoCopy;
            }
            resultSvo.Create(source.ChunkCount, source.MaxDepth, source.VoxelsPerUnit, source.Origin);
            SvoUtility.SetAll(resultSvo, voxels, true);
        }
        yield break;
    }
}
