/// <summary>
/// This component is an undoable which bridges any serializable object to the UndoManager component.
/// </summary>
public class UndoableBridge : IUndoable {
	/// <summary>
	/// The object whose serialized bytes serve as its undo state.
	/// </summary>
	ISerializable owner;
	
	public UndoableBridge(ISerializable owner) {
		this.owner = owner;
	}
	
	/// <summary>
	/// Gets the current state of the owned serializable object.
	/// </summary>
	/// <returns>The current state object.</returns>
	/// <param name="isFinalizingGroup">Set to <c>true</c> if this group will not be modified anymore.</param>
	public object GetCurrentState(bool isFinalizingGroup) {
		// Each call takes a full snapshot, whatever isFinalizingGroup says.
		return owner.ToByteArray();
	}
	
	/// <summary>
	/// Update the serializable object according to the last state and the new state.
	/// </summary>
	/// <param name="currentState">Current state.</param>
	/// <param name="newState">Byte array containing the new state.</param>
	/// <param name="isUndo">Set to <c>true</c> if this restoration is part of an undo operation.</param>
	public void RestoreState(object currentState, object newState, bool isUndo) {
		// Only the target state is applied; newState must be a byte array produced by
		// GetCurrentState.
		owner.ReadFrom((byte[])newState);
	}
}
