using System.Collections;
using UnityEngine;

/// <summary>
/// Class that transforms a set of Polygons to an SVO tree
/// </summary>
public abstract class MeshVoxelizer : MonoBehaviour
{
    /// <summary>
    /// SVO conversion result that can be accessed after conversion is applied. Should be assigned in the inheritants
    /// after conversion in done, but before <see cref="onVoxelizationDone"/> event is raised.
    /// </summary>
    public SparseVoxelOctree resultSvo;

    /// <summary>
    /// Builds the SVO from the mesh. It must return synchronously; the post process, if any, runs
    /// afterwards as a coroutine.
    /// </summary>
    protected abstract SparseVoxelOctree InternalVoxelize(IMesh mesh);

    /// <summary>
    /// Event that is raised when voxelization is over.
    /// </summary>
    public SvoEvent onVoxelizationDone = new SvoEvent();

    /// <summary>
    /// The processes that are applied to the voxels after voxelization, but before to <see cref="onVoxelizationDone"/>.
    /// </summary>
    public SvoProcess postProcess;

    /// <summary>
    /// Voxelizes the visual mesh attached to the specified mesh filter. When voxelization is complete
    /// the <see cref="onVoxelizationDone"/> event is raised.
    /// </summary>
    /// <param name="meshFilter">The mesh to analyze.</param>
    public virtual void Voxelize(MeshFilter meshFilter)
    {
        Voxelize(meshFilter.sharedMesh);
    }

    /// <summary>
    /// Voxelizes the mesh. When voxelization is complete the <see cref="onVoxelizationDone"/> event is raised.
    /// </summary>
    /// <param name="mesh">The mesh to voxelize.</param>
    public void Voxelize(Mesh mesh)
    {
        Voxelize(mesh != null ? new MeshAdapter(mesh) : null);
    }

    public void Voxelize(IMesh mesh)
    {
        // resultSvo is assigned before any post process runs, so it can be read early, even though
        // it is not final until the event fires.
        resultSvo = InternalVoxelize(mesh);
        if (postProcess != null)
        {
            // With a post process, the completion event fires only after the coroutine ends, in a
            // later frame.
            StartCoroutine(ApplyPostProcess(resultSvo));
        }
        else
        {
            onVoxelizationDone.Invoke(resultSvo);
        }
    }

    private IEnumerator ApplyPostProcess(SparseVoxelOctree resultSvo)
    {
        // The post process works through an editor, so a temporary filter and editor are wrapped
        // around the result for that time.
        GameObject go = new GameObject("Temp");
        SvoFilter sf = go.AddComponent<SvoFilter>();
        sf.SharedSvo = resultSvo;
        UndoableVoxelsEditor editor = go.AddComponent<UndoableVoxelsEditor>();
        editor.Target = sf;
        yield return StartCoroutine(postProcess.ApplyTo(editor));
        // The temporary object is destroyed before the event fires, but the SVO itself is kept.
        Destroy(go);
        onVoxelizationDone.Invoke(resultSvo);
    }
}
