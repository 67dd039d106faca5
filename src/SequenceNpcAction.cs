/*
 * Runs child actions one after another on this same coroutine and skips null entries; each child's
 * start and complete events still fire.
 */
using System.Collections;

using UnityEngine;

public class SequenceNpcAction : NpcAction
{
	public NpcAction[] sequence;

	protected override IEnumerator InternalExecuteAction(Npc npc)
	{
		for ( int i = 0; i < sequence.Length; ++i )
		{
			NpcAction action = sequence[i];
			if ( action != null )
			{
				IEnumerator enumerator = action.ExecuteAction( npc );
				while ( enumerator.MoveNext() )
				{
					yield return enumerator.Current;
				}
			}
		}
	}
}
