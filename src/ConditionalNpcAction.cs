/*
 * Picks one child action for an Npc from an ordered table of condition and action pairs, then runs
 * it to completion inside this action's own coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class ConditionalNpcAction : NpcAction
{
	[Serializable]
	public struct Conditional
	{
		public GameObjectCondition condition;
		public NpcAction action;
	}

	public Conditional[] conditionTable;
	public NpcAction defaultAction;

	protected override IEnumerator InternalExecuteAction(Npc npc)
	{
		NpcAction action = GetValidAction( npc );
		if ( action != null )
		{
			yield return npc.StartCoroutine( action.ExecuteAction( npc ) );
		}
	}

	public NpcAction GetValidAction(Npc npc)
	{
		// The first passing condition wins, so table order sets priority. With no match,
		// defaultAction is used, and nothing runs if that is null.
		for ( int i = 0; i < conditionTable.Length; ++i )
		{
			if ( conditionTable[i].condition.Test( npc ) )
			{
				return conditionTable[i].action;
			}
		}
		return defaultAction;
	}
}
