/*
 * Walks the Npc to a target transform, or to a random point inside it when the target has a
 * RandomPointArea, passing on each yield of the shared navigation routine.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.AI;

public class GoToTargetNpcAction : NpcAction
{
	public Transform target;
	public float destinationRadius;

	protected override IEnumerator InternalExecuteAction(Npc npc)
	{
		NavMeshAgent nav = npc.GetComponent<NavMeshAgent>();
		RandomPointArea area = target.GetComponent<RandomPointArea>();

		// The point is picked once, so a target that moves later is not followed.
		Vector3 targetPos = (area != null) ? area.GetRandomPoint() : target.position;
		IEnumerator goToDestination = NavMeshAgentUtils.GoToDestination( nav , targetPos , destinationRadius );
		while ( goToDestination.MoveNext() )
		{
			yield return goToDestination.Current;
		}
	}
}
