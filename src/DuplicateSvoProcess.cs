/*
 * Copies the solid voxels of the target's octree into the result filter's octree. The result is
 * first recreated with the source's chunk count, depth, resolution and origin. Nothing happens
 * without a result filter, or when the result's shared octree is the source itself. There are no
 * parameters to copy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DuplicateSvoProcess : SvoProcess
{
    [HeaderAttribute("Result target")]
    public SvoFilter resultTarget;
    public bool resultToSharedSvo;

    protected override void CopyParametersTo(SvoProcess other)
    {
    }

    public override IEnumerator ApplyTo(UndoableVoxelsEditor target)
    {
        SparseVoxelOctree source = target.Svo;
        if (resultTarget != null && resultTarget.SharedSvo != source)
        {
            // When the shared octree is requested but missing, the filter's copy is used instead.
            SparseVoxelOctree resultSvo = resultToSharedSvo ? resultTarget.SharedSvo : resultTarget.SvoCopy;
            if (resultSvo == null)
            {
                resultSvo = resultTarget.SvoCopy;
            }
            resultSvo.Create(source.ChunkCount, source.MaxDepth, source.VoxelsPerUnit, source.Origin);
            SvoUtility.SetAll(resultSvo, SvoUtility.GetSolidVoxels(source), true);
        }
        yield break;
    }
}
