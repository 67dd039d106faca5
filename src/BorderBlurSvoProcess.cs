/*
 * Blurs the surface of the target's solid voxels. For each border voxel, a weighted sphere gives a
 * solid ratio, and the voxel is flipped when that ratio lies clearly on the other side of one
 * half. The work runs as a coroutine over chunk columns along x. It computes the flips for column
 * x while it applies those of column x-2, so a column and its neighbours on either side are still
 * unwritten in the current iteration when the column is evaluated. Progress is reported and a
 * frame is yielded once per chunk per phase. The public properties raise their change events only
 * on a real change, and CopyParametersTo copies values without raising any.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BorderBlurSvoProcess : SvoProcess
{
    /// <summary>
    /// Debug drawing settings. transform is serialized but hidden from the inspector, and ApplyTo
    /// assigns it for each run.
    /// </summary>
    [Serializable]
    public class DebugParams
    {
        [SerializeField]
        [HideInInspector]
        public Transform transform;
        public Color workingChunkColor = Color.yellow;
        public Color filledVoxelsColor = Color.green;
        public Color emptiedVoxelsColor = Color.red;
        public float duration = 10f;
        public bool depthTest = true;
        /// <summary>
        /// Copies every setting except transform, which ApplyTo sets from the current target.
        /// </summary>
        public void CopyTo(DebugParams other)
        {
            other.workingChunkColor = workingChunkColor;
            other.filledVoxelsColor = filledVoxelsColor;
            other.emptiedVoxelsColor = emptiedVoxelsColor;
            other.duration = duration;
            other.depthTest = depthTest;
        }
    }

    [HeaderAttribute("Parameters")]
    [SerializeField]
    private int iterations = 1;
    [SerializeField]
    private float radius = 1f;
    [SerializeField]
    private bool radiusInVoxels = false;
    /// <summary>
    /// The setter raises onRadiusInVoxelsChanged only when the value differs, so assigning the
    /// current value fires nothing; Iterations, Radius and Strength follow the same rule.
    /// </summary>
    public bool RadiusInVoxels
    {
        get => radiusInVoxels;
        set
        {
            if (value != radiusInVoxels)
            {
                radiusInVoxels = value;
                onRadiusInVoxelsChanged.Invoke(value);
            }
        }
    }

    [SerializeField]
    private float strength = 2f;

    [HeaderAttribute("Parameter events")]
    public IntEvent onIterationsChanged = new IntEvent();
    public FloatEvent onRadiusChanged = new FloatEvent();
    public BoolEvent onRadiusInVoxelsChanged = new BoolEvent();
    public FloatEvent onStrengthChanged = new FloatEvent();

    [HeaderAttribute("Debug")]
    public bool displayDebug = false;
    public DebugParams debugParameters;

    public int Iterations
    {
        get => iterations;
        set
        {
            if (value != iterations)
            {
                iterations = value;
                onIterationsChanged.Invoke(value);
            }
        }
    }

    public float Radius
    {
        get => radius;
        set
        {
            if (value != radius)
            {
                radius = value;
                onRadiusChanged.Invoke(value);
            }
        }
    }

    public float Strength
    {
        get => strength;
        set
        {
            if (value != strength)
            {
                strength = value;
                onStrengthChanged.Invoke(value);
            }
        }
    }

    /// <summary>
    /// Writes the backing fields directly, so the other process raises none of its change events.
    /// The cast throws InvalidCastException when process is another SvoProcess type.
    /// </summary>
    protected override void CopyParametersTo(SvoProcess process)
    {
        BorderBlurSvoProcess sp = (BorderBlurSvoProcess)process;
        sp.iterations = iterations;
        sp.radius = radius;
        sp.radiusInVoxels = radiusInVoxels;
        sp.strength = strength;
        sp.displayDebug = displayDebug;
        debugParameters.CopyTo(sp.debugParameters);
    }

    public override IEnumerator ApplyTo(UndoableVoxelsEditor target)
    {
        // Debug output is placed relative to the edited object when there is a target, otherwise
        // relative to this component. Debug parameters are passed only when displayDebug is on,
        // and completion is ignored.
        debugParameters.transform = target != null ? target.Target.transform : transform;
        yield return StartCoroutine(GetProcessCoroutine(target, iterations, radius, radiusInVoxels, strength,
            displayDebug ? debugParameters : null, onProgress.Invoke, (i) => { }));
    }

    /// <summary>
    /// Returns at once when the target has no octree, or when iterations or any chunk count is
    /// zero. Otherwise it yields once for each chunk computed and once for each chunk applied, and
    /// passes the edited octree to onDone at the end.
    /// </summary>
    public static IEnumerator GetProcessCoroutine(UndoableVoxelsEditor target, int iterations, float radius, bool radiusInVoxels, float strength, DebugParams debug, Action<float> onProgess, Action<SparseVoxelOctree> onDone)
    {
        SparseVoxelOctree svo = target.Svo;
        if (svo == null) yield break;

        vec3i chunkCount = svo.ChunkCount;
        // Every iteration visits each chunk twice. For example, 2 iterations over 2x1x1 chunks
        // give 8 steps, each worth 0.125 progress.
        int stepCount = 2 * iterations * chunkCount.x * chunkCount.y * chunkCount.z;
        if (stepCount == 0) yield break;

        float chunkLength = svo.ChunkLength;
        Vector3 chunkSize = new Vector3(chunkLength, chunkLength, chunkLength);
        Vector3 origin = svo.Origin + 0.5f * chunkSize;

        // Create result
        Dictionary<vec3i, List<vec3i>> waitingToFill = new Dictionary<vec3i, List<vec3i>>();
        // Pending flips are keyed by chunk. An entry is stored when the chunk is computed and
        // removed when it is applied, so these dictionaries hold only chunks still waiting.
        Dictionary<vec3i, List<vec3i>> waitingToEmpty = new Dictionary<vec3i, List<vec3i>>();

        // Compute deltaWeights
        int step = 0;
        float stepProgress = 1f / stepCount;
        if (onProgess == null) onProgess = (f) => { };
        onProgess(step * stepProgress);
        // The sphere is measured in voxels. A radius in world units is scaled, so 0.5 units at 8
        // voxels per unit gives a radius of 4 voxels.
        float sphereRadius = radius;
        if (!radiusInVoxels)
        {
            sphereRadius *= svo.VoxelsPerUnit;
        }
        VoxelsBlur.DeltaWeight[] deltaWeights = VoxelsBlur.GetSphereDeltaWeights(sphereRadius, strength);
        // Ratios this close to 0.5 count as undecided and leave the voxel as it is.
        float grayZone = VoxelsBlur.GetGrayZone(strength);

        for (int i = iterations; i > 0; i--)
        {
            // x computes column x, and x2 = x-2 applies column x-2. The loop runs two passes past
            // the last column so every column gets applied. With 3 columns, x runs 0 to 4: it
            // computes columns 0, 1 and 2, and applies column 0 at x=2, column 1 at x=3 and column
            // 2 at x=4.
            for (int x = 0, x2 = -2; x2 < chunkCount.x; x++, x2++)
            {
                // Main chunk
                if (x < chunkCount.x)
                {
                    for (int y = 0; y < chunkCount.y; y++)
                    {
                        for (int z = 0; z < chunkCount.z; z++)
                        {
                            Vector3 delta = new Vector3(x * chunkLength, y * chunkLength, z * chunkLength);
                            vec3i chunk = new vec3i(x, y, z);

                            // Get surface
                            waitingToFill[chunk] = GetVoxelsToFill(svo, chunk, deltaWeights, grayZone);
                            waitingToEmpty[chunk] = GetVoxelsToEmpty(svo, chunk, deltaWeights, grayZone);

                            // Progress and pause
                            onProgess(step * stepProgress);
                            yield return null;
                            step++;
                        }
                    }
                }
                // Previous chunk
                if (x2 >= 0)
                {
                    for (int y = 0; y < chunkCount.y; y++)
                    {
                        for (int z = 0; z < chunkCount.z; z++)
                        {
                            Vector3 delta = new Vector3(x2 * chunkLength, y * chunkLength, z * chunkLength);
                            vec3i chunk = new vec3i(x2, y, z);

                            // Set voxels
                            List<vec3i> toFill = waitingToFill[chunk], toEmpty = waitingToEmpty[chunk];
                            // Removing applied entries makes the next iteration recompute every
                            // chunk from the updated octree.
                            waitingToFill.Remove(chunk);
                            waitingToEmpty.Remove(chunk);
                            // Empty lists skip the editor call entirely.
                            if (toFill.Count > 0)
                            {
                                target.SetAll(toFill, true);
                            }
                            if (toEmpty.Count > 0)
                            {
                                target.SetAll(toEmpty, false);
                            }

                            // Progress and pause
                            onProgess(step * stepProgress);
                            yield return null;
                            step++;
                        }
                    }
                }
            }
        }

        onDone?.Invoke(svo);
    }

    public static List<vec3i> GetVoxelsToFill(SparseVoxelOctree svo, vec3i chunk, VoxelsBlur.DeltaWeight[] deltaWeights, float grayZone)
    {
        return GetVoxelsToFlip(svo, chunk, deltaWeights, grayZone, true);
    }

    public static List<vec3i> GetVoxelsToEmpty(SparseVoxelOctree svo, vec3i chunk, VoxelsBlur.DeltaWeight[] deltaWeights, float grayZone)
    {
        return GetVoxelsToFlip(svo, chunk, deltaWeights, grayZone, false);
    }

    /// <summary>
    /// When filling, it enumerates the chunk's border voxels with the flag false, and when emptying
    /// with the flag true. A candidate is kept only when its ratio is outside the gray zone and on
    /// the matching side of 0.5. With a gray zone of 0.1, a ratio of 0.7 is filled, 0.55 is skipped
    /// and 0.3 is emptied.
    /// </summary>
    private static List<vec3i> GetVoxelsToFlip(SparseVoxelOctree svo, vec3i chunk, VoxelsBlur.DeltaWeight[] deltaWeights, float grayZone, bool toFill)
    {
        int length = 1 << svo.MaxDepth;
        // Only an initial capacity of (1 << MaxDepth) squared, for example 256 at MaxDepth 4; the
        // list grows past it if needed.
        List<vec3i> voxelsToFlip = new List<vec3i>(length * length);
        foreach (vec3i voxel in new SvoBorderVoxels(svo, !toFill, chunk))
        {
            float ratio = VoxelsBlur.GetSolidRatio(svo, voxel, deltaWeights);
            if (Mathf.Abs(ratio - 0.5f) < grayZone)
            {
                continue;
            }
            if ((ratio > 0.5f) == toFill)
            {
                voxelsToFlip.Add(voxel);
            }
        }
        return voxelsToFlip;
    }
}
