using UnityEngine;
using UnityEngine.Events;

public class RedoAvailabilityListener : MonoBehaviour {
	/// <summary>
	/// The undo manager that triggers notifications.
	/// </summary>
	[Header("Target")]
	[SerializeField] UndoManager undoManager;
	
	/// <summary>
	/// Holds the manager actually subscribed to, so the listener can be removed from it after
	/// undoManager is reassigned.
	/// </summary>
	UndoManager registeredUndoManager;
	
	[Header("Events")]
	/// <summary>
	/// Triggered when the UndoManager reports that a redo is available.
	/// </summary>
	public UnityEvent onRedoAvailable = new UnityEvent();
	/// <summary>
	/// Triggered when the UndoManager reports that no redo is available.
	/// </summary>
	public UnityEvent onRedoUnavailable = new UnityEvent();

	/// <summary>
	/// Gets or sets the undo manager that triggers the notifications.
	/// </summary>
	/// <value>The undo manager.</value>
	public UndoManager UndoManager {
		get {
			return undoManager;
		}
		set {
			if (value == undoManager) {
				return;
			}
			undoManager = value;
			// While disabled, only the field changes; OnEnable subscribes later.
			if (isActiveAndEnabled) {
				StartListening();
			}
		}
	}

	void OnValidate() {
	}
	
	void OnEnable() {
		StartListening();
	}
	
	void OnDisable() {
		StopListening();
	}
	
	void StartListening() {
		// Always unsubscribes first, so the handler is never registered twice on one manager.
		StopListening();
		
		if (undoManager != null) {
			undoManager.onChanged.AddListener(OnChanged);
			registeredUndoManager = undoManager;
		}
		// Raises the current state straight away, so listeners start out correct even when no
		// manager is set.
		OnChanged();
	}
	
	void StopListening() {
		if (registeredUndoManager != null) {
			registeredUndoManager.onChanged.RemoveListener(OnChanged);
			registeredUndoManager = null;
		}
	}

	/// <summary>
	/// Triggers the <see cref="onRedoAvailable"/> if the UndoManager reports that a redo is available, and triggers the <see cref="onRedoUnavailable"/> otherwise.
	/// </summary>
	public void OnChanged() {
		// With no manager, redo counts as unavailable.
		if (undoManager != null && undoManager.IsRedoAvailable) {
			onRedoAvailable.Invoke();
		} else {
			onRedoUnavailable.Invoke();
		}
	}
}
