/// <summary>
/// Undo contract: an object captures its state as an opaque object and later restores it, told
/// whether the change is an undo.
/// </summary>
public interface IUndoable
{
	object GetCurrentState(bool isFinalizingGroup);
	void RestoreState(object currentState, object newState, bool isUndo);
}
