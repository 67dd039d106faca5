using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Draws editor debug lines for a voxel octree: a box for its bounds, the chunk grid, and a wire
/// cube around each solid border voxel. Border voxels are cached per chunk in a 3D array of sets.
/// The cache is rebuilt whole when the octree reference changes, or only for the dirty chunks a
/// voxel change names. RefreshDisplay draws whichever parts are switched on, and
/// RefreshDisplayCoroutine repeats it while the component is active and enabled. Lines last
/// duration seconds, where 0 means a single frame.
/// </summary>
[ExecuteInEditMode]
[RequireComponent(typeof(SvoFilter))]
public class DebugVoxelsRenderer : MonoBehaviour
{
    #region -------- FIELDS --------
    [Header("Bounds")]
    public Color boundsColor = Color.red;
    public bool displayBounds = true;

    [Header("Chunks")]
    public Color chunksColor = new Color(1f, 0.5f, 0f, 1f);
    public bool displayChunks = true;

    [Header("Voxels")]
    public Color voxelsColor = Color.yellow;
    public bool displayVoxels = true;

    [Header("Refresh")]
    public float refreshInterval = 0.2f;

    private Transform _transform;
    private SvoFilter filter;
    /// <summary>
    /// Solid border voxels of each chunk, indexed by chunk coordinates and sized to the octree's
    /// ChunkCount; null while there is no octree.
    /// </summary>
    private HashSet<vec3i>[,,] chunks = null;
    private int framesToNextRefresh = 0;
    private float duration = 0f;
    #endregion

    #region -------- PROPERTIES --------
    /// <summary>
    /// Null when either the filter or its octree is missing.
    /// </summary>
    private SparseVoxelOctree Svo { get { return filter != null ? filter.SharedSvo : null; } }
    #endregion

    #region -------- MONOBEHAVIOUR --------
    void Awake()
    {
        _transform = transform;
    }
    void OnEnable()
    {
    }
    /// <summary>
    /// Detaches both handlers so the filter's events no longer rebuild a disabled renderer.
    /// </summary>
    void OnDisable()
    {
        if (filter != null)
        {
            filter.onReferenceChanged.RemoveListener(OnReferenceChanged);
            filter.onVoxelsChanged.RemoveListener(OnVoxelsChanged);
        }
    }
    void FixedUpdate()
    {
    }
    #endregion

    #region -------- PRIVATE --------
    void OnReferenceChanged(SparseVoxelOctree oldSvo, SparseVoxelOctree newSvo)
    {
        RefreshAll();
    }
    void OnVoxelsChanged(SparseVoxelOctree svo, List<vec3i> dirtyChunks)
    {
        // A null or empty dirty list is treated as "anything may have changed", so every chunk is
        // rebuilt.
        if (dirtyChunks == null || dirtyChunks.Count == 0)
        {
            RefreshAll();
            return;
        }

        for (int i = dirtyChunks.Count - 1; i >= 0; i--)
        {
            RefreshChunk(dirtyChunks[i]);
        }
    }
    void RefreshAll()
    {
        // The previous sets are emptied, then a fresh array sized to the current ChunkCount
        // replaces them.
        if (chunks != null)
        {
            foreach (HashSet<vec3i> set in chunks)
            {
                set.Clear();
            }
        }

        SparseVoxelOctree svo = Svo;
        if (svo == null)
        {
            chunks = null;
            return;
        }

        vec3i chunkCount = svo.ChunkCount;
        chunks = new HashSet<vec3i>[chunkCount.x, chunkCount.y, chunkCount.z];


        // Fills every cell, which DisplayVoxels relies on because it enumerates each set without a
        // null check.
        for (int i = chunkCount.x - 1; i >= 0; i--)
        {
            for (int j = chunkCount.y - 1; j >= 0; j--)
            {
                for (int k = chunkCount.z - 1; k >= 0; k--)
                {
                    RefreshChunk(new vec3i(i, j, k));
                }
            }
        }
    }
    /// <summary>
    /// Reuses the chunk's set when one exists. Needs a non-null chunks array, a chunk inside its
    /// bounds and a non-null Svo.
    /// </summary>
    void RefreshChunk(vec3i chunk)
    {
        HashSet<vec3i> borders = chunks[chunk.x, chunk.y, chunk.z];
        if (borders == null)
        {
            borders = chunks[chunk.x, chunk.y, chunk.z] = new HashSet<vec3i>();
        }
        else
        {
            borders.Clear();
        }
        // Passing true asks for solid voxels that are next to or above an empty voxel.
        borders.UnionWith(Svo.GetChunkBorderVoxels(chunk, true));
    }
    IEnumerator RefreshDisplayCoroutine()
    {
        // Redraws until the component is disabled or inactive, waiting refreshInterval between
        // passes.
        while (isActiveAndEnabled)
        {
            RefreshDisplay();
            yield return CoroutineUtils.WaitForRealSeconds(this, refreshInterval);
        }
    }
    void RefreshDisplay()
    {
        // Reads filter directly, so filter must be set before this runs.
        SparseVoxelOctree svo = filter.SharedSvo;
        if (svo == null)
        {
            return;
        }

        if (displayVoxels)
        {
            DisplayVoxels(svo);
        }

        if (displayChunks)
        {
            DisplayChunks(svo);
        }

        if (displayBounds)
        {
            DisplayBounds(svo);
        }
    }
    void DisplayVoxels(SparseVoxelOctree svo)
    {
        if (chunks == null)
        {
            return;
        }

        // Each chunk side holds 2^MaxDepth voxels; e.g. ChunkLength 8 and MaxDepth 3 give voxels
        // of length 1.
        float voxelLength = svo.ChunkLength / (1 << svo.MaxDepth);

        // The corner of voxel (0,0,0) and one-voxel steps along each local axis, taken in world
        // space so the cubes follow the object's position, rotation and scale.
        Vector3 bottomBackLeft = _transform.TransformPoint(svo.Origin);
        Vector3 offsetX = _transform.TransformVector(voxelLength, 0f, 0f);
        Vector3 offsetY = _transform.TransformVector(0f, voxelLength, 0f);
        Vector3 offsetZ = _transform.TransformVector(0f, 0f, voxelLength);

        Color col = voxelsColor;

        int dim1 = chunks.GetLength(0);
        int dim2 = chunks.GetLength(1);
        int dim3 = chunks.GetLength(2);
        for (int x = 0; x < dim1; x++)
        {
            for (int y = 0; y < dim2; y++)
            {
                for (int z = 0; z < dim3; z++)
                {
                    HashSet<vec3i> borders = chunks[x, y, z];
                    foreach (vec3i voxel in borders)
                    {
                        // Voxel coordinates count from the octree origin across all chunks, not
                        // from the chunk. Each corner name gives its x, y, z offsets in voxels.
                        Vector3 pos000 = bottomBackLeft + new Vector3(voxel.x * voxelLength, voxel.y * voxelLength, voxel.z * voxelLength);
                        Vector3 pos100 = pos000 + offsetX;
                        Vector3 pos010 = pos000 + offsetY;
                        Vector3 pos110 = pos100 + offsetY;
                        Vector3 pos001 = pos000 + offsetZ;
                        Vector3 pos101 = pos001 + offsetX;
                        Vector3 pos011 = pos001 + offsetY;
                        Vector3 pos111 = pos011 + offsetX;
                        // Twelve edges: four along z, four along y, four along x.
                        Debug.DrawLine(pos000, pos001, col, duration, true);
                        Debug.DrawLine(pos100, pos101, col, duration, true);
                        Debug.DrawLine(pos010, pos011, col, duration, true);
                        Debug.DrawLine(pos110, pos111, col, duration, true);

                        Debug.DrawLine(pos000, pos010, col, duration, true);
                        Debug.DrawLine(pos100, pos110, col, duration, true);
                        Debug.DrawLine(pos001, pos011, col, duration, true);
                        Debug.DrawLine(pos101, pos111, col, duration, true);

                        Debug.DrawLine(pos000, pos100, col, duration, true);
                        Debug.DrawLine(pos010, pos110, col, duration, true);
                        Debug.DrawLine(pos001, pos101, col, duration, true);
                        Debug.DrawLine(pos011, pos111, col, duration, true);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Draws the grid as three families of full-length lines, one per axis. Lines along x sit at
    /// every (y, z) grid node, so ChunkCount (2,1,1) gives 2 × 2 = 4 of them.
    /// </summary>
    void DisplayChunks(SparseVoxelOctree svo)
    {
        vec3i chunkCount = svo.ChunkCount;
        float chunkLength = svo.ChunkLength;

        Vector3 bottomBackLeft = _transform.TransformPoint(svo.Origin);
        Vector3 offsetX = _transform.TransformVector(chunkLength, 0f, 0f);
        Vector3 offsetY = _transform.TransformVector(0f, chunkLength, 0f);
        Vector3 offsetZ = _transform.TransformVector(0f, 0f, chunkLength);

        Vector3 start = bottomBackLeft;
        Vector3 move = chunkCount.x * offsetX;
        // Counting down from ChunkCount to 0 inclusive covers ChunkCount + 1 grid planes.
        for (int i = chunkCount.y; i >= 0; i--)
        {
            Vector3 point = start;
            for (int j = chunkCount.z; j >= 0; j--)
            {
                Debug.DrawLine(point, point + move, chunksColor, duration, true);
                point += offsetZ;
            }
            start += offsetY;
        }

        start = bottomBackLeft;
        move = chunkCount.y * offsetY;
        for (int i = chunkCount.x; i >= 0; i--)
        {
            Vector3 point = start;
            for (int j = chunkCount.z; j >= 0; j--)
            {
                Debug.DrawLine(point, point + move, chunksColor, duration, true);
                point += offsetZ;
            }
            start += offsetX;
        }

        start = bottomBackLeft;
        move = chunkCount.z * offsetZ;
        for (int i = chunkCount.x; i >= 0; i--)
        {
            Vector3 point = start;
            for (int j = chunkCount.y; j >= 0; j--)
            {
                Debug.DrawLine(point, point + move, chunksColor, duration, true);
                point += offsetY;
            }
            start += offsetX;
        }
    }
    /// <summary>
    /// One box from the octree's Center and Size, drawn with this object's transform.
    /// </summary>
    void DisplayBounds(SparseVoxelOctree svo)
    {
        DebugTools.DrawWireCube(_transform, svo.Center, svo.Size, boundsColor, duration, true);
    }
    #endregion
}
