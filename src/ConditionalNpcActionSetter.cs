/*
 * Gives an Npc a new current action only when it passes the configured condition; a target without
 * an Npc component is ignored.
 */
using UnityEngine;

public class ConditionalNpcActionSetter : MonoBehaviour
{
	public NpcAction action;

	public bool restartIfAlreadySet;


	public GameObjectCondition condition;

	public void ConditionalSetNpcAction(GameObject target)
	{
		ConditionalSetNpcAction( target.GetComponent<Npc>() );
	}

	public void ConditionalSetNpcAction(Npc npc)
	{
		if ( npc != null && condition.Test( npc ) )
		{
			npc.SetCurrentAction( action , restartIfAlreadySet );
		}
	}
}
