/*
 * Sends the Npc's NavMeshAgent to the leader's current position every physics step; the action
 * ends only once leader compares equal to null.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.AI;

public class FollowNpcAction : NpcAction
{
	public Npc leader;
	public float stoppingDistance;

	protected override IEnumerator InternalExecuteAction(Npc npc)
	{
		NavMeshAgent nav = npc.GetComponent<NavMeshAgent>();
		nav.stoppingDistance = stoppingDistance;

		while ( leader != null )
		{
			nav.destination = leader.transform.position;
			yield return new WaitForFixedUpdate();
		}
	}
}
