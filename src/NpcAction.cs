using System.Collections;

using UnityEngine;

/// <summary>
/// Base of all actions: wraps the body with start and complete events and pause handling.
/// </summary>
public abstract class NpcAction : MonoBehaviour
{
	public NpcEvent onActionStart = new NpcEvent();
	public NpcEvent onActionComplete = new NpcEvent();

	/// <summary>
	/// Stopping this coroutine externally skips the removal and complete event.
	/// </summary>
	public IEnumerator ExecuteAction(Npc npc)
	{
		npc.executingActions.Add( this );
		onActionStart.Invoke( npc );
		IEnumerator internalExecutor = InternalExecuteAction( npc );
		while ( true )
		{
			// Do NOT call if that is done in
			// -> MoveNext : because if the action is complete, we might want to reexecute (should be done by the npcController)
			// -> the npcController : because we want the npcController to utilise MoveNext
			if ( npc.IsPaused )
			{
				yield return null;
			}
			else
			{
				if ( internalExecutor.MoveNext() )
				{
					yield return internalExecutor.Current;
				}
				else
				{
					break;
				}
			}
		}
		npc.executingActions.Remove( this );
		onActionComplete.Invoke( npc );
	}

	protected abstract IEnumerator InternalExecuteAction(Npc npc);

	/// <summary>
	/// Runs a child on the NPC so it outlives this action's own coroutine.
	/// </summary>
	protected Coroutine ExecuteChildAction(Npc npc , NpcAction action)
	{
		return npc.StartCoroutine( action.ExecuteAction( npc ) );
	}
}
