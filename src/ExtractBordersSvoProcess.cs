/*
 * Replaces the volume with its border voxels only. The border set of the current octree, taken on
 * the side chosen by solidSide, is first written into a scratch octree of the same size; then the
 * target is cleared and refilled from it. Using the scratch copy keeps the border test reading the
 * unmodified volume.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ExtractBordersSvoProcess : SvoProcess {

    public bool solidSide = true;

    public ExtractBordersSvoProcess() : base() { }

    protected override void CopyParametersTo(SvoProcess other) {
        if (other is ExtractBordersSvoProcess) {
            ((ExtractBordersSvoProcess)other).solidSide = solidSide;
        }
    }

    public override IEnumerator ApplyTo(UndoableVoxelsEditor target) {

        SparseVoxelOctree svo = target.Svo;
        SparseVoxelOctree copy = SparseVoxelOctree.CreateInstance(svo.ChunkCount, svo.MaxDepth, svo.VoxelsPerUnit, svo.Origin);
        copy.SetEmpty();

        SvoUtility.SetAll(copy, new SvoBorderVoxels(svo, solidSide), true);

        target.SetEmpty();
        target.SetAll(SvoUtility.GetSolidVoxels(copy), true);
        yield break;
    }
}
