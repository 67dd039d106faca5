/*
 * Passes once the queue holds at least as many Npcs as it has spots.
 */
using UnityEngine;

public class IsQueueOverCrowdedCondition : GameObjectCondition
{
	public GoToQueueNpcAction queue;

	protected override bool InternalTest(GameObject target)
	{
		return ( queue.waitingList.Count >= queue.queueSpot.Length );
	}
}
