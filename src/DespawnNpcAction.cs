/*
 * Removes an Npc by destroying its game object, then raises onNpcDespawned; the action finishes
 * without waiting a frame.
 */
using System.Collections;

using UnityEngine;

public class DespawnNpcAction : NpcAction
{
	public NpcEvent onNpcDespawned = new NpcEvent();

	protected override IEnumerator InternalExecuteAction(Npc npc)
	{
		DespawnNpc( npc );
		yield break;
	}

	public void DespawnNpc(Npc npc)
	{
		if ( npc != null )
		{
			Destroy( npc.gameObject );
			onNpcDespawned.Invoke( npc );
		}
	}
}
