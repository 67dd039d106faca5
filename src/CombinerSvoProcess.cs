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
    }

    public override IEnumerator ApplyTo(UndoableVoxelsEditor target)
    {
        SparseVoxelOctree source = target.Svo;
        // Copies the source's layout and solid voxels into the result target; the mode field is
        // not read here.
        if (resultTarget != null && resultTarget.SharedSvo != source)
        {
            // Falls back to the private copy when the shared octree is absent.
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
