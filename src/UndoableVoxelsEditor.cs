/*
 * Applies voxel edits to a target octree and records them for undo as two difference octrees, one
 * marking voxels emptied and one marking voxels filled during the current group. Tools call
 * RegisterForUndo before editing, then Set or SetAll, then IncrementUndoManager to close the
 * group. GetCurrentState returns a serialized snapshot of both records only when asked to
 * finalize, and RestoreState replays such a snapshot onto the octree for undo or redo. The records
 * are rebuilt whenever the target's octree reference changes.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class UndoableVoxelsEditor : MonoBehaviour, IUndoable {

	[SerializeField] private SvoFilter target;
	public UndoManager undoManager;
	private SvoFilter registeredTarget;

	/// <summary>
	/// Chooses between editing the target's shared octree and its copy; it is read when the octrees
	/// are initialized.
	/// </summary>
	[SerializeField] private bool workOnSharedSvo = true;
	private SparseVoxelOctree svo;
	/// <summary>
	/// Both records share the edited octree's chunk count, depth, resolution and origin so voxel
	/// coordinates match across all three.
	/// </summary>
	private SparseVoxelOctree emptiedVoxels;
	private SparseVoxelOctree filledVoxels;

	public SvoFilter Target {
		get {
			return target;
		}
		set {
			if (value == target) {
				return;
			}
			target = value;
			if (isActiveAndEnabled) {
				StartListening();
			}
		}
	}

	public Transform SvoTransform {
		get {
			return target != null ? target.transform : null;
		}
	}

	public SparseVoxelOctree Svo {
		get {
			return svo;
		}
	}

	private void OnValidate() {
	}

	private void OnEnable() {
		StartListening();
	}

	private void OnDisable() {
		StopListening();
	}

	private void StartListening() {
		StopListening();
		if (target != null) {
			target.onReferenceChanged.AddListener(OnReferenceChanged);
			registeredTarget = target;
			InitSvos();
		}
	}

	private void StopListening() {
		if (registeredTarget != null) {
			registeredTarget.onReferenceChanged.RemoveListener(OnReferenceChanged);
			registeredTarget = null;
		}
	}

	private void OnReferenceChanged(SparseVoxelOctree oldSvo, SparseVoxelOctree newSo) {
		InitSvos();
	}

	private void InitSvos() {
		svo = workOnSharedSvo ? target.SharedSvo : target.SvoCopy;
		if (svo == null) {
			// With no octree to edit, both records are dropped as well.
			emptiedVoxels = null;
			filledVoxels = null;
			return;
		}

		if (emptiedVoxels == null) {
			emptiedVoxels = ScriptableObject.CreateInstance<SparseVoxelOctree>();
		}
		// Existing record objects are reused and re-created with the new octree's layout.
		emptiedVoxels.Create(svo.ChunkCount, svo.MaxDepth, svo.VoxelsPerUnit, svo.Origin);

		if (filledVoxels == null) {
			filledVoxels = ScriptableObject.CreateInstance<SparseVoxelOctree>();
		}
		filledVoxels.Create(svo.ChunkCount, svo.MaxDepth, svo.VoxelsPerUnit, svo.Origin);
	}

	public void RegisterForUndo() {
		if (undoManager != null) {
			undoManager.Register(this);
		}
	}

	public void IncrementUndoManager() {
		if (undoManager != null) {
			undoManager.IncrementCurrentGroup();
		}
		if (filledVoxels != null) {
			// Records are cleared only after the group is closed, so the next group's changes
			// start from empty.
			filledVoxels.SetEmpty();
		}
		if (emptiedVoxels != null) {
			emptiedVoxels.SetEmpty();
		}
	}

	public bool Set(vec3i voxel, bool solid) {
		// SvoUtility.Set reports whether the voxel changed; only real changes are recorded, so
		// setting a voxel to its current value leaves the records untouched.
		bool hasChanged = SvoUtility.Set(svo, voxel, solid);
		if (hasChanged) {
			RecordChange(voxel, solid);
			return true;
		}
		return false;
	}

	/// <summary>
	/// A change that reverses an earlier one in this group clears that record instead.
	/// </summary>
	private void RecordChange(vec3i voxel, bool solid) {
		// Example: a voxel emptied and then filled in one group is cleared from emptiedVoxels and
		// never added to filledVoxels, so the group records no net change for it.
		if (!SvoUtility.Set(solid ? emptiedVoxels : filledVoxels, voxel, false)) {
			SvoUtility.Set(solid ? filledVoxels : emptiedVoxels, voxel, true);
		}
	}

	public bool SetAll(IEnumerable<vec3i> voxels, bool solid) {
		bool hasChanged = false;
		foreach (vec3i voxel in voxels) {
			// The |= operator keeps setting every voxel; a short-circuit || would skip the rest
			// after the first change.
			hasChanged |= Set(voxel, solid);
		}
		return hasChanged;
	}

	public bool SetEmpty() {
		// If it is full, each voxel will be emptied
		foreach (vec3i voxel in SvoUtility.GetVoxels(svo, true)) { 
			RecordChange(voxel, false);
		}
		// Recording runs before the octree is cleared, since the solid voxels can no longer be
		// listed afterwards.
		return svo.SetEmpty();
	}

	public bool SetFull() {
		// If it is empty, each voxel will be filled
		foreach (vec3i voxel in SvoUtility.GetVoxels(svo, false)) {
			RecordChange(voxel, true);
		}
		return svo.SetFull();
	}

	public bool SetUniform(bool solid) {
		return solid ? SetFull() : SetEmpty();
	}

	public object GetCurrentState(bool isFinalizingGroup) {
		// We need to finalize the group in order to get the current state
		return isFinalizingGroup ? new State(this) : null;
	}

	public void RestoreState(object currentState, object newState, bool isUndo) {
		if (svo == null) {
			return;
		}
		State state = (isUndo ? currentState : newState) as State;
		if (state == null) {
			return;
		}
		if (state.serializedEmptiedVoxels != null) {
			emptiedVoxels.ReadFrom(state.serializedEmptiedVoxels);
			// Voxels the group emptied become solid again on undo and empty again on redo; filled
			// voxels get the opposite.
			SvoUtility.SetAll(svo, SvoUtility.GetSolidVoxels(emptiedVoxels), isUndo);
		}
		// The records double as scratch space for decoding and are cleared after each replay;
		// these SvoUtility calls bypass Set, so the replay itself is not recorded.
		emptiedVoxels.SetEmpty();
		if (state.serializedFilledVoxels != null) {
			filledVoxels.ReadFrom(state.serializedFilledVoxels);
			SvoUtility.SetAll(svo, SvoUtility.GetSolidVoxels(filledVoxels), !isUndo);
		}
		filledVoxels.SetEmpty();
	}

	/// <summary>
	/// Holds byte copies of both records, so edits to the live records after the snapshot do not
	/// change a stored undo step.
	/// </summary>
	private class State {
		public byte[] serializedEmptiedVoxels;
		public byte[] serializedFilledVoxels;
		public State(UndoableVoxelsEditor editor) {
			if (editor.emptiedVoxels != null) {
				serializedEmptiedVoxels = editor.emptiedVoxels.ToByteArray();
			}
			if (editor.filledVoxels != null) {
				serializedFilledVoxels = editor.filledVoxels.ToByteArray();
			}
		}
	}

}
