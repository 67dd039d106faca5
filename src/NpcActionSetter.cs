/*
 * Sets a fixed action on an Npc, given as a GameObject or an Npc, and ignores targets without an
 * Npc.
 */
using UnityEngine;

public class NpcActionSetter : MonoBehaviour
{
	public NpcAction action;

	public bool restartIfAlreadySet;

	public void SetNpcAction(GameObject npc)
	{
		SetNpcAction( npc.GetComponent<Npc>() );
	}

	public void SetNpcAction(Npc npc)
	{
		if ( npc != null )
		{
			npc.SetCurrentAction( action , restartIfAlreadySet );
		}
	}
}
