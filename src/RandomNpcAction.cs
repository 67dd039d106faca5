/*
 * Picks one child action by weight and runs it to completion; if none is chosen, it waits one
 * physics step.
 */
using System;
using System.Collections;

using UnityEngine;

public class RandomNpcAction : NpcAction
{
	[Serializable]
	public struct Entry
	{
		public NpcAction action;
		public float chances;
	}

	public Entry[] actions;

	protected override IEnumerator InternalExecuteAction(Npc npc)
	{
		NpcAction action = selectAction();
		if ( action != null )
		{
			yield return npc.StartCoroutine( action.ExecuteAction( npc ) );
		}
		else
		{
			yield return new WaitForFixedUpdate();
		}
	}

	NpcAction selectAction()
	{
		float totalChances = 0;
		for ( int i = actions.Length - 1; i >= 0; --i )
		{
			totalChances += actions[i].chances;
		}

		// The desired chance between 0 and totalChances
		float chance = UnityEngine.Random.Range( 0 , totalChances );

		// Example: chances 1 and 3 give a total of 4. A roll of 2.5 leaves 1.5 after the first
		// entry and -1.5 after the second, so the second wins.
		for ( int i = 0; i < actions.Length; i++ )
		{
			chance -= actions[i].chances;
			if ( chance <= 0 )
			{
				return actions[i].action;
			}
		}
		return null;
	}
}
