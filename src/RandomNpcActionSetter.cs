/*
 * Sets a weighted random action as the Npc's current action, restarting it if the same one comes
 * up again unless restartIfSameAction is off.
 */
using System;

using UnityEngine;

public class RandomNpcActionSetter : MonoBehaviour
{
	[Serializable]
	public struct Entry
	{
		public NpcAction action;
		public float chances;
	}
	public Entry[] actions;

	public bool restartIfSameAction = true;

	public void SetNpcAction(Npc npc)
	{
		npc.SetCurrentAction( GetRandomAction() , restartIfSameAction );
	}

	NpcAction GetRandomAction()
	{
		float totalChances = 0;
		for ( int i = actions.Length - 1; i >= 0; --i )
		{
			totalChances += actions[i].chances;
		}

		// The desired chance between 0 and totalChances
		float chance = UnityEngine.Random.Range( 0 , totalChances );

		for ( int i = 0; i < actions.Length; i++ )
		{
			// A roll of exactly 0 picks the first entry even if its weight is zero, because the
			// test is <= 0.
			chance -= actions[i].chances;
			if ( chance <= 0 )
			{
				return actions[i].action;
			}
		}
		return null;
	}
}
