/*
 * Runs the blur-based fill test from BorderBlurSvoProcess chunk by chunk and writes the voxels it
 * marks into a separate octree held by an SvoFilter, leaving the target unchanged. ApplyTo sizes
 * that octree like the source, then MarkVoxelsToFill walks every chunk, optionally drawing its
 * bounds and yielding once per chunk. The processing flag blocks a second run until the first ends
 * or the component is disabled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ExtractHollowsSvoProcess : SvoProcess {

    public float testRadius = 0.5f;
    [Header("Parameters")]
    public SvoFilter resultTarget;
    public bool resultInSharedSvo = false;

    [Header("Debug")]
    public bool displayDebug = true;
    public DebugParams debugParameters;

    private bool processing;
    private SparseVoxelOctree resultVoxels;

    public ExtractHollowsSvoProcess() : base() { }

    protected override void CopyParametersTo(SvoProcess process) {

        ExtractHollowsSvoProcess other = (ExtractHollowsSvoProcess)process;
        other.testRadius = testRadius;
        other.displayDebug = displayDebug;
        debugParameters.CopyTo(other.debugParameters);
    }

    public override IEnumerator ApplyTo(UndoableVoxelsEditor target) {

        // The method also returns silently when there is no result filter, since there would be
        // nowhere to write.
        if (processing || resultTarget == null) { yield break; }
        processing = true;

        debugParameters.transform = target != null ? target.transform : transform;

        var svo = target.Svo;
        // Results go either into the filter's shared octree or into its own copy; Create then
        // resets that octree to the source's dimensions.
        resultVoxels = resultInSharedSvo ? resultTarget.SharedSvo : resultTarget.SvoCopy;
        resultVoxels.Create(svo.ChunkCount, svo.MaxDepth, svo.VoxelsPerUnit, svo.Origin);

        // Through the overridden StartCoroutine, this runs to completion synchronously in edit
        // mode or when the component is disabled.
        yield return StartCoroutine(MarkVoxelsToFill(svo, testRadius));

        processing = false;
    }
    private void OnDisable() {
        processing = false;
    }
    private IEnumerator MarkVoxelsToFill(SparseVoxelOctree svo, float radius) {

        var chunkCount = svo.ChunkCount;
        float chunkLength = svo.ChunkLength;

        var chunkSize = new Vector3(chunkLength, chunkLength, chunkLength);

        // Chunk centres are the octree origin plus half a chunk, then offset by the chunk index
        // times the chunk length.
        var origin = svo.Origin + 0.5f * chunkSize;

        var deltaWeights = VoxelsBlur.GetSphereDeltaWeights(radius, 2f);
        // With blur strength 2, the gray zone is 0.2 / 5 = 0.04.
        float grayZone = VoxelsBlur.GetGrayZone(2f);

        for (int x = 0; x < chunkCount.x; x++) {
            for (int y = 0; y < chunkCount.y; y++) {
                for (int z = 0; z < chunkCount.z; z++) {

                    var delta = new Vector3(x * chunkLength, y * chunkLength, z * chunkLength);

                    if (displayDebug) {
                        DebugTools.DrawWireCube(debugParameters.transform, origin + delta, chunkSize, debugParameters.workingChunkColor, 0, debugParameters.depthTest);
                    }

                    var chunk = new vec3i(x, y, z);

                    var toFill = BorderBlurSvoProcess.GetVoxelsToFill(svo, chunk, deltaWeights, grayZone);

                    SvoUtility.SetAll(resultVoxels, toFill, true);
                    yield return null;
                }
            }
        }
    }

    [System.Serializable]
    public class DebugParams {
        [SerializeField, HideInInspector]
        public Transform transform;

        public Color workingChunkColor = Color.yellow;

        public float duration = 10f;
        public bool depthTest = true;

        public DebugParams() { }

        public void CopyTo(DebugParams other) {
            other.workingChunkColor = workingChunkColor;
            other.duration = duration;
            other.depthTest = depthTest;
        }
    }
}
