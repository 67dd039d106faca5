/*
 * Loads and saves the target filter's shared octree in a format that subclasses define through
 * ReadFrom and WriteTo. A load replaces the whole octree. When an undo manager is set, the load
 * also registers a state holding the octree's bytes before and after, so undo and redo swap whole
 * octrees.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public abstract class VoxelsSaveSystem : MonoBehaviour, IUndoable {

	[Header("Target")]
	public SvoFilter targetSvo;
	public UndoManager undoManager;
	private State state;

	public void LoadFromFile(InputField pathField) {
		LoadFromFile(pathField.text);
	}

	public void LoadFromFile(string path) {
		if (!File.Exists(path)) {
			return;
		}

		// Remove directories
		path = path.Replace("\\", "/");
		// Example: models\a.stl becomes models/a.stl, and the loaded octree is named a.stl.
		int lastSeparator = path.LastIndexOf("/");
		string name = lastSeparator >= 0 ? path.Substring(lastSeparator + 1) : path;

		// File is loaded as a whole, allowing undo capability
		state = null;
		if (undoManager != null) {
			// Registered before the octree changes; preloadBytes stays null when there was no
			// octree, and undo turns that back into no octree.
			undoManager.Register(this);
			state = new State();
			if (targetSvo.SharedSvo != null) {
				state.preloadBytes = targetSvo.SharedSvo.ToByteArray();
			}
		}

		FileStream file = File.OpenRead(path);
		SparseVoxelOctree svo = ReadFrom(file);
		svo.name = name;
		targetSvo.SharedSvo = svo;
		file.Close();

		if (undoManager != null) {
			state.loadedBytes = svo.ToByteArray();
		}
	}

	protected abstract SparseVoxelOctree ReadFrom(FileStream input);

	public void SaveToFile(InputField pathField) {
		SaveToFile(pathField.text);
	}

	public void SaveToFile(string path) {
		if (File.Exists(path)) {
			// File.OpenWrite does not truncate, so deleting first keeps a shorter save from
			// leaving old trailing bytes.
			File.Delete(path);
		}
		FileStream file = File.OpenWrite(path);
		WriteTo(file, targetSvo.SharedSvo);
		file.Close();
	}

	protected abstract void WriteTo(FileStream output, SparseVoxelOctree svo);

	public object GetCurrentState(bool isFinalizingGroup) {
		State result = state;
		if (isFinalizingGroup) {
			// The state is handed out once per finalized group, so a later group does not reuse
			// this load.
			state = null;
		}
		return result;
	}

	public void RestoreState(object currentState, object newState, bool isUndo) {
		if (targetSvo == null) {
			return;
		}
		State state = (isUndo ? currentState : newState) as State;
		if (state == null) {
			return;
		}
		byte[] bytes = isUndo ? state.preloadBytes : state.loadedBytes;
		if (bytes == null) {
			targetSvo.SharedSvo = null;
		} else {
			SparseVoxelOctree svo = new SparseVoxelOctree();
			svo.ReadFrom(bytes);
			targetSvo.SharedSvo = svo;
		}
	}

	private class State {
		public byte[] preloadBytes;
		public byte[] loadedBytes;
	}

}
