/*
 * Holds the Npc's action flow for waitingTime seconds; code can set this value but not read it.
 */
using System.Collections;

using UnityEngine;

public class WaitNpcAction : NpcAction
{
	[SerializeField]
	private float waitingTime = 0;

	public float WaitingTime { set { waitingTime = value; } }

	protected override IEnumerator InternalExecuteAction(Npc npc)
	{
		yield return new WaitForSeconds( waitingTime );
	}
}
