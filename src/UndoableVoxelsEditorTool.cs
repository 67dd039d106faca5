/*
 * Base for voxel tools: forwards voxel edits and undo calls to an UndoableVoxelsEditor and exposes
 * its octree, null when no editor is set.
 */
using UnityEngine;

public abstract class UndoableVoxelsEditorTool : MonoBehaviour {

	public UndoableVoxelsEditor editor;

	public SparseVoxelOctree Svo {
		get {
			return editor != null ? editor.Svo : null;
		}
	}

	public bool SetVoxel(vec3i voxel, bool solid) {
		return editor.Set(voxel, solid);
	}

	public void RegisterForUndo() {
		editor.RegisterForUndo();
	}

	public void IncrementUndoManager() {
		editor.IncrementUndoManager();
	}

}
