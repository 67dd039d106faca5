/*
 * Makes Npcs wait on a line of queue spots before the targets of a GoToUnusedUsableNpcAction. The
 * start and complete events add and remove each Npc in waitingList, and its index there picks its
 * spot. The action ends once the Npc is first in line and some target is unused or already held by
 * it.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.AI;

public class GoToQueueNpcAction : NpcAction
{
	public List<Npc> waitingList = new List<Npc>();

	public Transform[] queueSpot;
	public GoToUnusedUsableNpcAction targetSource;


	bool isTargetFree = false;

	protected override IEnumerator InternalExecuteAction(Npc npc)
	{
		NavMeshAgent nav = npc.GetComponent<NavMeshAgent>();
		// Heads first for the last spot, the back of the queue, until the Npc's own index in
		// waitingList is known.
		nav.SetDestination( queueSpot[queueSpot.Length - 1].transform.position );
		// Loops while the Npc is not listed yet or has someone ahead of it; index 0 is the front.
		while ( ( !waitingList.Contains( npc ) ) || ( waitingList.IndexOf( npc ) > 0 ) )
		{
			int index = waitingList.IndexOf( npc );

			if ( waitingList.Contains( npc ) )
			{
				nav.SetDestination( queueSpot[index].position );
			}
			yield return new WaitForFixedUpdate();
		}
		do
		{
			nav.SetDestination( queueSpot[waitingList.IndexOf( npc )].position );
			for ( int j = 0; j < targetSource.targets.Length; ++j )
			{
				// A target counts as free when it is unused or is already claimed by this same
				// Npc.
				if ( ( targetSource.targets[j].IsUnused ) || ( targetSource.targets[j].CurrentUser == npc ) )
				{
					isTargetFree = true;
					break;
				}
				isTargetFree = false;
			}
			// Waits a frame between scans, also when there is no target at all.
			if ( !isTargetFree ) yield return null;
		} while ( !isTargetFree );
	}

	public void OnEnable()
	{
		onActionStart.AddListener( NpcEnter );
		onActionComplete.AddListener( NpcExit );
	}

	public void OnDisable()
	{
		onActionStart.RemoveListener( NpcEnter );
		onActionComplete.RemoveListener( NpcExit );
	}

	private void NpcEnter(Npc npc)
	{
		// A duplicate entry is removed before adding, so a repeated start moves the Npc to the
		// back of the list.
		if ( waitingList.Contains( npc ) )
		{
			Logging.LogWarning( Logging.Default, "[GotoQueueNpcAction] already in list" , this );
			waitingList.Remove( npc );
		}
		if ( npc != null )
		{
			waitingList.Add( npc );
		}
	}

	private void NpcExit(Npc npc)
	{
		if ( npc != null )
		{
			waitingList.Remove( npc );
		}
	}
}
