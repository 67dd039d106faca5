using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;

public class UndoManager : MonoBehaviour {
	
	public bool autoSaveOnMouseUp = false;
	
	/// <summary>
	/// currentGroup and lastGroup count groups without a limit; currentGroupIndex is the position
	/// in groups, which is trimmed.
	/// </summary>
	int currentGroup = 0;
	int lastGroup = 0;
	int currentGroupIndex = 0;
	
	int lastFinalizedGroup = 0;
	bool isRestoringGroup = false;
	
	/// <summary>
	/// The number of elements newly registered into the open group; a group is closed only when
	/// this is above zero.
	/// </summary>
	int pendingRegistrations = 0;
	
	/// <summary>
	/// The maximum number of undoable groups saved.
	/// </summary>
	[SerializeField] int maxSavedGroups = 20;
	
	List< Dictionary<IUndoable, object> > groups = new List< Dictionary<IUndoable, object> >();
	
	/// <summary>
	/// Triggered each time the undo history changes.
	/// </summary>
	[Header("Change event")]
	public UnityEvent onChanged = new UnityEvent();
	
	/// <summary>
	/// Triggered before restoring the state of the undoables registered in the undoable group that will be used for an undo.
	/// </summary>
	[Header("Undo events")]
	public UnityEvent onBeforeUndo = new UnityEvent();
	/// <summary>
	/// Triggered after restoring the state of the undoables registered in the undoable group that will be used for an undo.
	/// </summary>
	public UnityEvent onAfterUndo = new UnityEvent();
	
	/// <summary>
	/// Triggered before restoring the state of the undoables registered in the undoable group that will be used for a redo.
	/// </summary>
	[Header("Redo event")]
	public UnityEvent onBeforeRedo = new UnityEvent();
	/// <summary>
	/// Triggered after restoring the state of the undoables registered in the undoable group that will be used for a redo.
	/// </summary>
	public UnityEvent onAfterRedo = new UnityEvent();
	
	/// <summary>
	/// Gets or sets the maximum number of undoable groups saved.
	/// </summary>
	/// <value>Max saved groups.</value>
	public int MaxSavedGroups {
		get {
			return maxSavedGroups;
		}
		set {
			if (value <= 0) {
				value = 1;
			}
			maxSavedGroups = value;
			
			// Two extra slots are kept: index 0 holds the baseline state before the oldest undoable
			// group, and the last index holds the open group.
			int total = value + 2;
			int toRemove = groups.Count - total;
			if (toRemove > 0) {
				// Trims the oldest groups first; if that would pass the current index, the
				// remainder is taken from the redo end. For example, 10 groups at index 3 trimmed
				// to 5 remove 3 old and 2 redo groups.
				if (currentGroupIndex > toRemove) {
					groups.RemoveRange(0, toRemove);
					currentGroupIndex -= toRemove;
				} else {
					groups.RemoveRange(0, currentGroupIndex);
					toRemove -= currentGroupIndex;
					currentGroupIndex = 0;
					groups.RemoveRange(groups.Count - toRemove, toRemove);
				}
			}
			
			int nRedoableGroups = (groups.Count - 1) - currentGroupIndex;
			// lastGroup is lowered so that redo never refers to groups that were removed.
			if (lastGroup - currentGroup > nRedoableGroups) {
				lastGroup = currentGroup + nRedoableGroups;
			}
			onChanged.Invoke();
		}
	}
	
	/// <summary>
	/// Gets a value indicating whether an undo is available.
	/// </summary>
	/// <value><c>true</c> if undo is available; otherwise, <c>false</c>.</value>
	public bool IsUndoAvailable {
		get {
			if (isRestoringGroup || !isActiveAndEnabled) {
				return false;
			}
			// An empty open group is not an undo step yet, so at least two earlier groups are
			// needed.
			if (groups[currentGroupIndex].Count == 0) {
				return currentGroupIndex > 1;
			} else {
				return currentGroupIndex > 0;
			}
		}
	}
	
	/// <summary>
	/// Gets a value indicating whether a redo is available.
	/// </summary>
	/// <value><c>true</c> if redo is available; otherwise, <c>false</c>.</value>
	public bool IsRedoAvailable {
		get {
			if (isRestoringGroup || !isActiveAndEnabled) {
				return false;
			}
			return currentGroup < lastGroup;
		}
	}
	
	/// <summary>
	/// Gets a value indicating whether this <see cref="UndoManager"/> is currently performing an undo or a redo.
	/// </summary>
	/// <value><c>true</c> if in the middle of an undo or a redo; otherwise, <c>false</c>.</value>
	public bool IsRestoring {
		get {
			return isRestoringGroup;
		}
	}
	
	void Awake() {
		// Group 0 is the baseline: Register stores each element's first state here.
		groups.Add(new Dictionary<IUndoable, object>());
		currentGroup = 0;
		currentGroupIndex = 0;
		lastFinalizedGroup = 0;
		lastGroup = 0;
		onChanged.Invoke();
	}

	void LateUpdate() {
		if (autoSaveOnMouseUp) {
			if (Input.GetMouseButtonUp(0)) {
				IncrementCurrentGroup(false);
			}
		}
	}
	
	/// <summary>
	/// Tests whether or not the current undoable is empty.
	/// </summary>
	/// <returns><c>true</c> if this instance is current group empty; otherwise, <c>false</c>.</returns>
	public bool IsCurrentGroupEmpty() {
		return groups[currentGroupIndex].Count == 0;
	}
	
	/// <summary>
	/// Increments the current group if components have been registered since the last increment.
	/// </summary>
	public int IncrementCurrentGroup() {
		if (!isActiveAndEnabled) {
			return -1;
		}
		return IncrementCurrentGroup(false);
	}

	int IncrementCurrentGroup(bool incrementIfEmpty) {
		if (isRestoringGroup) {
			return currentGroup;
		}
		// Clicking without registering anything does not add an empty history step.
		if (pendingRegistrations > 0 || incrementIfEmpty) {
			if (currentGroup > lastFinalizedGroup) {
				FinalizeCurrentGroup();
			}
			lastFinalizedGroup = currentGroup;
			
			currentGroup ++;
			lastGroup = currentGroup;
			currentGroupIndex ++;
			// Drops the oldest group so that at most maxSavedGroups+2 groups (baseline, open) are kept.
			if (currentGroupIndex > maxSavedGroups + 1) {
				groups.RemoveAt(0);
				currentGroupIndex = maxSavedGroups + 1;
			}
			if (currentGroupIndex >= groups.Count) {
				groups.Add(new Dictionary<IUndoable, object>());
			} else {
				// Overwrites a group left over from an undo, which discards the redo history.
				groups[currentGroupIndex] = new Dictionary<IUndoable, object>();
			}
			
			pendingRegistrations = 0;
			
			onChanged.Invoke();
		}
		return currentGroup;
	}
	
	/// <summary>
	/// Register the specified element.
	/// </summary>
	/// <param name="element">Element.</param>
	public void Register(IUndoable element) {
		if (isRestoringGroup || !isActiveAndEnabled) {
			return;
		}
		
		// The open group has been finalized, so a new one is opened before recording into it.
		if (lastFinalizedGroup >= currentGroup) {
			IncrementCurrentGroup(true);
		}
		
		Dictionary<IUndoable, object> info = groups[currentGroupIndex];
		if (!info.ContainsKey(element)) {
			pendingRegistrations ++;
			
			Dictionary<IUndoable, object> lastInfo = groups[currentGroupIndex-1];
			object data;
			if (lastInfo.ContainsKey(element)) {
				// Reuses the state before the change if the previous group already holds one;
				// otherwise the current state is stored as the previous state too.
				info[element] = lastInfo[element];
			} else {
				data = element.GetCurrentState(false);
				lastInfo[element] = data;
				info[element] = data;
			}
		}
	}
	
	void FinalizeCurrentGroup() {
		Dictionary<IUndoable, object> currentGroup = new Dictionary<IUndoable, object>();
		// Replaces the states captured at registration with the states after the change.
		foreach (IUndoable element in groups[currentGroupIndex].Keys) {
			currentGroup[element] = element.GetCurrentState(true);
		}
		groups[currentGroupIndex] = currentGroup;
		
		lastFinalizedGroup = this.currentGroup;
	}
	
	/// <summary>
	/// Performs an undo.
	/// </summary>
	public void Undo() {
		if (!PerformUndo()) {
		}
	}
	
	/// <summary>
	/// Performs a redo.
	/// </summary>
	public void Redo() {
		if (!PerformRedo()) {
		}
	}

	/// <summary>
	/// Performs an undo operation.
	/// </summary>
	public bool PerformUndo() {
		if (!IsUndoAvailable) {
			return false;
		}
		
		Dictionary<IUndoable, object> currGroup = groups[currentGroupIndex];
		// The newest group is still open: it is finalized, or if it is empty it is dropped so that
		// undo goes to the last real group.
		if (currentGroup == lastGroup && currentGroup > lastFinalizedGroup) {
			if (currGroup.Count != 0) {
				FinalizeCurrentGroup();
				currGroup = groups[currentGroupIndex];
			} else {
				currentGroup --;
				lastGroup --;
				currentGroupIndex --;
				currGroup = groups[currentGroupIndex];
			}
		}
		RestoreGroup(currGroup, groups[currentGroupIndex-1], true);
		currentGroup --;
		currentGroupIndex --;
		
		onChanged.Invoke();

		return true;
	}
	
	/// <summary>
	/// Performs a redo operation.
	/// </summary>
	public bool PerformRedo() {
		if (!IsRedoAvailable) {
			return false;
		}
		
		RestoreGroup(groups[currentGroupIndex], groups[currentGroupIndex+1], false);
		currentGroup ++;
		currentGroupIndex ++;
		
		onChanged.Invoke();

		return true;
	}
	
	void RestoreGroup(Dictionary<IUndoable, object> currGroup, Dictionary<IUndoable, object> newGroup, bool isUndo) {
		// Blocks Register and group changes while the undoables write their states back.
		isRestoringGroup = true;
		if (isUndo) {
			onBeforeUndo.Invoke();
		} else {
			onBeforeRedo.Invoke();
		}
		
		foreach (var entry in currGroup) {
			IUndoable name = entry.Key;
			object value;
			// Elements missing from the target group are left as they are.
			if (newGroup.TryGetValue(name, out value)) {
				name.RestoreState(entry.Value, value, isUndo);
			}
		}
		
		if (isUndo) {
			onAfterUndo.Invoke();
		} else {
			onAfterRedo.Invoke();
		}
		
		// Registrations made while restoring are not counted as a new change.
		pendingRegistrations = 0;
		
		isRestoringGroup = false;
	}
}
