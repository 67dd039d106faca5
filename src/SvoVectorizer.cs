using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.Events;
using Debug = UnityEngine.Debug;

/// <summary>
/// Abstract class which is the parent of all SVO vectorizers.
/// </summary>
public abstract class SvoVectorizer : MonoBehaviour, IEnumerable<Mesh>
{
    /// <summary>
    /// The maximum number of chunk meshes the vectorizer can regenerate per frame when
    /// <see cref="oneMeshPerChunk"/> is <c>true</c>.
    /// </summary>
    [SerializeField]
    private int maxMeshesPerFrame = 1;

    /// <summary>
    /// The filter holding the SVO to vectorize (exposed through the <see cref="Source"/> property).
    /// </summary>
    [SerializeField]
    private SvoFilter svoFilter;

    /// <summary>
    /// When set to <c>true</c> the vectorizer generates a mesh per chunk of its source SVO; when set
    /// to <c>false</c> it generates a single mesh for the whole SVO.
    /// </summary>
    [SerializeField]
    private bool oneMeshPerChunk = false;

    /// <summary>
    /// When <c>true</c> the generated mesh(es) keep a read-only copy of their data in memory,
    /// so the CPU can access it later (required by the <see cref="Outliner"/>); when <c>false</c>
    /// the data is uploaded to the GPU only (default behaviour).
    /// </summary>
    [SerializeField]
    private bool keepMeshDataInMemory = false;

    /// <summary>Event raised when vectorization generates one or more new meshes.
    /// Listeners can access the vectorization results by enumerating this vectorizer.</summary>
    public UnityEvent onChanged = new UnityEvent();

    /// <summary>
    /// The processes that are applied to the vectorized mesh after buffers are copied to the Mesh.
    /// </summary>
    public MeshProcess postVectorizationProcess;

    // Buffers that are re-used to generate meshes
    /// <summary>Temporary linear buffer for mesh vertices.</summary>
    protected BetterList<Vector3> vertices = new BetterList<Vector3>();
    /// <summary>Temporary linear buffer for mesh triangles/indices.</summary>
    protected BetterList<int> triangles = new BetterList<int>();
    /// <summary>Temporary linear buffer for mesh normals (<c>null</c> if the vectorizer doesn't generate normals).</summary>
    protected BetterList<Vector3> normals;
    /// <summary>Temporary linear buffer for mesh colors32 (<c>null</c> if the vectorizer doesn't generate colors32).</summary>
    protected BetterList<Color32> colors;
    /// <summary>Temporary linear buffer for mesh UVs (<c>null</c> if the vectorizer doesn't generate UVs).</summary>
    protected BetterList<Vector2> uv;

    /// <summary>The mesh used when <see cref="oneMeshPerChunk"/> is <c>false</c> (the mesh of the whole SVO).</summary>
    private Mesh wholeSvoMesh;
    /// <summary>The meshes indexed by chunk position when <see cref="oneMeshPerChunk"/> is <c>true</c>.</summary>
    private Dictionary<vec3i, Mesh> chunksMeshes = new Dictionary<vec3i, Mesh>();
    /// <summary>The chunks that were modified since the last generation and must have their mesh re-vectorized.</summary>
    private Queue<vec3i> chunksToGenerate = new Queue<vec3i>();

    /// <summary>
    /// Fills the shared buffers for the whole SVO; runs after ClearBuffers, and whatever it leaves
    /// in the buffers is what CopyBuffersToMesh uploads.
    /// </summary>
    protected abstract void GenerateBuffersForWholeSvo();
    /// <summary>
    /// Fills the shared buffers for one chunk only; leaving vertices empty means the chunk has no
    /// mesh, and any existing one is destroyed.
    /// </summary>
    protected abstract void GenerateBuffersForChunk(vec3i chunkPos);
    /// <summary>
    /// Set when chunk-level dirtiness is unknown; LateUpdate then rebuilds everything instead of
    /// draining the queue.
    /// </summary>
    private bool mustGenerateWholeSvo;
    /// <summary>
    /// Overrides the filter's SVO only while GetWholeSvoMeshBuffers runs, so the abstract
    /// generators read the passed SVO through Svo.
    /// </summary>
    private SparseVoxelOctree tempSvo;

    public SvoFilter Source
    {
        get
        {
            return svoFilter;
        }
        set
        {
            // Reassigning the same filter would otherwise add its listeners a second time.
            if (value == svoFilter)
            {
                return;
            }
            SparseVoxelOctree svo = null;
            // Listeners are moved from the old filter to the new one, so events from a filter no
            // longer used can't trigger rebuilds.
            if (svoFilter != null)
            {
                svo = svoFilter.SharedSvo;
                svoFilter.onReferenceChanged.RemoveListener(OnReferencedSvoChanged);
                svoFilter.onVoxelsChanged.RemoveListener(OnVoxelsChanged);
            }
            svoFilter = value;
            SparseVoxelOctree newSvo = null;
            if (svoFilter != null)
            {
                newSvo = svoFilter.SharedSvo;
                svoFilter.onReferenceChanged.AddListener(OnReferencedSvoChanged);
                svoFilter.onVoxelsChanged.AddListener(OnVoxelsChanged);
            }
            // Meshes are only thrown away when the actual SVO differs; two filters sharing one SVO
            // keep the current meshes.
            if (newSvo != svo)
            {
                OnReferencedSvoChanged(svo, newSvo);
            }
        }
    }

    /// <summary>
    /// The SVO that is currently being vectorized (the one of the <see cref="Source"/> filter, or the
    /// one set by <see cref="GetWholeSvoMeshBuffers"/>).
    /// </summary>
    public SparseVoxelOctree Svo
    {
        get
        {
            // tempSvo takes priority, so a one-off export never disturbs or depends on the
            // filter's SVO.
            return tempSvo != null ? tempSvo : (svoFilter != null ? svoFilter.SharedSvo : null);
        }
    }

    # region Events listening and processing

    void OnEnable()
    {
        if (svoFilter != null)
        {
            svoFilter.onReferenceChanged.AddListener(OnReferencedSvoChanged);
            svoFilter.onVoxelsChanged.AddListener(OnVoxelsChanged);
            if (svoFilter.SharedSvo != null)
            {
                // Old meshes from before the component was disabled may be stale, so enabling
                // forces a full rebuild.
                OnReferencedSvoChanged(null, svoFilter.SharedSvo);
            }
        }
    }

    void OnDisable()
    {
        if (svoFilter != null)
        {
            svoFilter.onReferenceChanged.RemoveListener(OnReferencedSvoChanged);
            svoFilter.onVoxelsChanged.RemoveListener(OnVoxelsChanged);
        }
    }

    /// <summary>
    /// Drops every mesh and schedules a full rebuild; the old and new values are not inspected.
    /// </summary>
    private void OnReferencedSvoChanged(SparseVoxelOctree oldValue, SparseVoxelOctree newValue)
    {
        foreach (var pair in chunksMeshes)
        {
            Destroy(pair.Value);
        }
        chunksMeshes.Clear();
        if (wholeSvoMesh != null)
        {
            Destroy(wholeSvoMesh);
            wholeSvoMesh = null;
        }
        mustGenerateWholeSvo = true;
    }

    private void OnVoxelsChanged(SparseVoxelOctree svo, IEnumerable<vec3i> dirtyChunks)
    {
        // A null or empty dirty set is treated as "anything may have changed" and triggers a full
        // rebuild; so does any change in whole-mesh mode, which has a single mesh to rebuild.
        if (oneMeshPerChunk && dirtyChunks != null && dirtyChunks.GetEnumerator().MoveNext())
        {
            foreach (vec3i chunkPos in dirtyChunks)
            {
                // Each chunk is queued once, even if it is dirtied again before its turn, so it is
                // revectorized a single time.
                if (!chunksToGenerate.Contains(chunkPos))
                {
                    chunksToGenerate.Enqueue(chunkPos);
                }
            }
        }
        else
        {
            mustGenerateWholeSvo = true;
        }
    }

    private void LateUpdate()
    {
        SparseVoxelOctree svo = Svo;
        if (svo == null)
        {
            return;
        }
        // A full rebuild runs before the queue is drained, so chunks queued by the rebuild are
        // handled in this same frame, up to the budget.
        if (mustGenerateWholeSvo)
        {
            mustGenerateWholeSvo = false;
            RemoveInvalidChunkMeshes();
            // Pending chunks are dropped because the rebuild re-queues every chunk anyway.
            chunksToGenerate.Clear();
            if (oneMeshPerChunk)
            {
                vec3i c = svo.ChunkCount;
                // Enqueues all chunks; for example a 2x1x3 chunk grid gives 6 entries, starting at
                // (1,0,2).
                for (int x = c.x - 1; x >= 0; x--)
                {
                    for (int y = c.y - 1; y >= 0; y--)
                    {
                        for (int z = c.z - 1; z >= 0; z--)
                        {
                            chunksToGenerate.Enqueue(new vec3i(x, y, z));
                        }
                    }
                }
            }
            else
            {
                VectorizeWholeSvo();
            }
        }
        if (oneMeshPerChunk)
        {
            bool hasChanges = false;
            // Only chunks that end up with a mesh use up the budget; empty chunks are processed
            // for free. A budget of zero or less generates nothing.
            int generated = maxMeshesPerFrame;
            while (generated > 0 && chunksToGenerate.Count > 0)
            {
                vec3i chunkPos = chunksToGenerate.Dequeue();
                hasChanges |= VectorizeChunk(chunkPos);
                if (chunksMeshes.ContainsKey(chunkPos))
                {
                    generated--;
                }
            }
            // Listeners are told once per frame, not once per chunk.
            if (hasChanges)
            {
                onChanged.Invoke();
            }
        }
    }

    /// <summary>
    /// Drops chunk meshes outside the current chunk grid, for example after the SVO shrank. In
    /// single-mesh mode all chunk meshes are dropped.
    /// </summary>
    private void RemoveInvalidChunkMeshes()
    {
        SparseVoxelOctree svo = Svo;
        if (oneMeshPerChunk)
        {
            vec3i chunkCount = svo.ChunkCount;
            List<vec3i> removeList = new List<vec3i>();
            foreach (var pair in chunksMeshes)
            {
                vec3i pos = pair.Key;
                // Only the upper bound is checked; keys are never negative because they come from
                // the chunk loops and dirty chunks.
                if (pos.x >= chunkCount.x || pos.y >= chunkCount.y || pos.z >= chunkCount.z)
                {
                    Destroy(pair.Value);
                    removeList.Add(pos);
                }
            }
            // Keys are removed after the loop because a Dictionary can't be modified while it is
            // being enumerated.
            for (int i = removeList.Count - 1; i >= 0; i--)
            {
                chunksMeshes.Remove(removeList[i]);
            }
        }
        else
        {
            foreach (var pair in chunksMeshes)
            {
                Destroy(pair.Value);
            }
            chunksMeshes.Clear();
        }
    }

    /// <summary>
    /// Whether the vectorizer generates one mesh per chunk (<c>true</c>) or a single mesh for
    /// the whole SVO (<c>false</c>).
    /// </summary>
    public bool OneMeshPerChunk
    {
        get
        {
            return oneMeshPerChunk;
        }
    }

    /// <summary>
    /// Enumerates the meshes generated by this vectorizer: one per chunk when <see cref="oneMeshPerChunk"/> is
    /// <c>true</c>, otherwise the mesh of the whole SVO (if it has been generated).
    /// </summary>
    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    public IEnumerator<Mesh> GetEnumerator()
    {
        if (oneMeshPerChunk)
        {
            foreach (Mesh mesh in chunksMeshes.Values)
            {
                yield return mesh;
            }
        }
        else if (wholeSvoMesh != null)
        {
            yield return wholeSvoMesh;
        }
    }

    /// <summary>
    /// Regenerates the mesh of every chunk of the SVO (one mesh per chunk).
    /// </summary>
    private void VectorizeAllChunks()
    {
        SparseVoxelOctree svo = Svo;
        if (svo == null)
        {
            return;
        }
        // The timing covers only this loop and is used for the log line.
        DateTime t0 = DateTime.Now;
        vec3i chunkCount = svo.ChunkCount;
        for (int x = chunkCount.x - 1; x >= 0; x--)
        {
            for (int y = chunkCount.y - 1; y >= 0; y--)
            {
                for (int z = chunkCount.z - 1; z >= 0; z--)
                {
                    VectorizeChunk(new vec3i(x, y, z));
                }
            }
        }
        var dt = DateTime.Now - t0;
        Debug.Log("[" + GetType().Name + "] " + name + " generated " + chunksMeshes.Count + " meshes in "
            + dt.TotalMilliseconds.ToString("n0") + " ms");
        onChanged.Invoke();
    }

    /// <summary>
    /// Regenerates the mesh of a single chunk (one mesh per chunk mode).
    /// </summary>
    private bool VectorizeChunk(vec3i chunkPos)
    {
        ClearBuffers();
        GenerateBuffersForChunk(chunkPos);

        Mesh chunkMesh = null;
        // With no vertices, the chunk is treated as empty.
        if (vertices.Count > 0)
        {
            if (chunksMeshes.TryGetValue(chunkPos, out chunkMesh))
            {
                // A mesh whose data was not kept readable can't be re-used, so it is destroyed and re-created.
                if (!chunkMesh.isReadable)
                {
                    Destroy(chunkMesh);
                    chunkMesh = null;
                }
            }
            if (chunkMesh == null)
            {
                chunkMesh = new Mesh();
                chunkMesh.name = name + "_GeneratedMesh_" + chunkPos.x + '_' + chunkPos.y + '_' + chunkPos.z;
                // The new mesh is registered before filling, so it counts toward the frame budget
                // in LateUpdate.
                chunksMeshes[chunkPos] = chunkMesh;
            }
            CopyBuffersToMesh(chunkMesh);
            return true;
        }
        // A chunk that became empty loses its previous mesh, which still counts as a visible
        // change.
        if (chunksMeshes.TryGetValue(chunkPos, out chunkMesh))
        {
            Destroy(chunkMesh);
            chunksMeshes.Remove(chunkPos);
            return true;
        }
        // The chunk was empty before and is still empty, so nothing changed.
        return false;
    }

    /// <summary>
    /// Regenerates the mesh of the whole SVO (single mesh mode).
    /// </summary>
    private void VectorizeWholeSvo()
    {
        // Routing protects callers that reach here while in chunk mode.
        if (oneMeshPerChunk)
        {
            VectorizeAllChunks();
            return;
        }
        // A mesh whose data was not kept readable can't be re-used, so it is destroyed and re-created (same as in VectorizeChunk).
        if (wholeSvoMesh != null && !wholeSvoMesh.isReadable)
        {
            Destroy(wholeSvoMesh);
            wholeSvoMesh = null;
        }

        // Init mesh if needed
        if (wholeSvoMesh == null)
        {
            wholeSvoMesh = new Mesh();
            wholeSvoMesh.name = name + "_GeneratedMesh";
        }

        // Generate mesh
        DateTime t0 = DateTime.Now;
        ClearBuffers();
        GenerateBuffersForWholeSvo();
        CopyBuffersToMesh(wholeSvoMesh);
        TimeSpan dt = DateTime.Now - t0;

        Debug.Log("[" + GetType().Name + "] " + name + " generated a mesh with " + vertices.size + " vertices and "
            + (triangles.size / 3) + " triangles in " + dt.TotalMilliseconds.ToString("n0") + " ms");
        onChanged.Invoke();
    }

    # endregion

    # region Mesh generation

    /// <summary>
    /// Clears temporary linear mesh buffers
    /// </summary>
    protected virtual void ClearBuffers()
    {
        vertices.Clear();
        triangles.Clear();
        if (normals != null)
        {
            normals.Clear();
        }
        if (colors != null)
        {
            colors.Clear();
        }
        if (uv != null)
        {
            uv.Clear();
        }
    }

    /// <summary>
    /// Copy buffered data to a Mesh instance. The mesh parameter is re-used in order to reduce the amount of
    /// temporary objects.
    /// </summary>
    /// <param name="mesh">The mesh in which to copy buffers.</param>
    protected virtual void CopyBuffersToMesh(Mesh mesh)
    {
        // A re-used mesh is emptied first: Unity rejects new vertices while the old triangles
        // index past them.
        mesh.Clear();
        // ToArray receives the mesh's current array, which it would re-use at a matching size;
        // after Clear it makes a new one.
        mesh.vertices = vertices.ToArray(mesh.vertices);
        // Triangles are assigned after vertices; Unity rejects indices beyond the current vertex
        // count.
        mesh.triangles = triangles.ToArray();
        if (normals != null)
        {
            mesh.normals = normals.ToArray(mesh.normals);
        }
        else
        {
            // With no normal buffer, normals are derived from the triangles that were just
            // assigned.
            mesh.RecalculateNormals();
        }
        if (colors != null)
        {
            mesh.colors32 = colors.ToArray(mesh.colors32);
        }
        if (uv != null)
        {
            mesh.uv = uv.ToArray(mesh.uv);
        }
        if (postVectorizationProcess != null)
        {
            postVectorizationProcess.Process(new MeshAdapter(mesh));
        }
        // Bounds are recomputed after the post process, because it may move vertices.
        mesh.RecalculateBounds();
        // Passing true frees the CPU copy and makes isReadable false, which later forces the mesh
        // to be re-created instead of reused.
        mesh.UploadMeshData(!keepMeshDataInMemory);
    }

    /// <summary>
    /// Create a <see cref="MeshBuffers"/> from stored buffers.
    /// </summary>
    protected virtual MeshBuffers CreateMeshBuffersFromBuffers()
    {
        // Normals, colors and UVs start as null and are only filled when their buffers hold data.
        MeshBuffers buffers = new MeshBuffers(name + "_GeneratedMesh", vertices.ToArray(), triangles.ToArray(), null, null, null, null, null, null);
        if (normals != null && normals.Count > 0)
        {
            buffers.Normals = normals.ToArray();
        }
        else
        {
            buffers.RecalculateNormals();
        }
        if (colors != null && colors.Count > 0)
        {
            buffers.Colors = colors.ToArray();
        }
        if (uv != null && uv.Count > 0)
        {
            buffers.Uv = uv.ToArray();
        }
        System.GC.Collect();
        if (postVectorizationProcess != null)
        {
            postVectorizationProcess.Process(buffers);
        }
        buffers.RecalculateBounds();
        return buffers;
    }

    /// <summary>
    /// Returns <see cref="MeshBuffers"/> that represents the mesh generated from the passed SVO.
    /// </summary>
    public MeshBuffers GetWholeSvoMeshBuffers(SparseVoxelOctree svo)
    {
        this.tempSvo = svo;
        ClearBuffers();
        System.GC.Collect();
        GenerateBuffersForWholeSvo();
        MeshBuffers buffers = CreateMeshBuffersFromBuffers();
        // tempSvo is reset so Svo falls back to the filter. This is skipped if generation throws.
        this.tempSvo = null;
        ClearBuffers();
        return buffers;
    }

    # endregion
}
