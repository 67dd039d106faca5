using System;
using System.Collections;

using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Reserves a free usable, then walks the NPC to it.
/// </summary>
public class GoToUnusedUsableNpcAction : NpcAction
{
	public NpcUsable[] targets = new NpcUsable[] { };
	public bool waitIfAllUsed = false;
	public bool randomize = false;
	public float destinationRadius = 0;

	public NpcUsableEvent onTargetFound = new NpcUsableEvent();
	public NpcEvent onNoTargetFound = new NpcEvent();


	/// <summary>
	/// Counts targets with no current user.
	/// </summary>
	public int FreeTargetsCount
	{
		get
		{
			int freeTargetsCount = 0;
			for ( int i = 0; i < targets.Length; ++i )
			{
				if ( targets[i].IsUnused )
				{
					freeTargetsCount++;
				}
			}
			return freeTargetsCount;
		}
	}

	private NpcUsable FindFreeTarget()
	{
		if ( randomize )
		{
			int freeTargetsCount = FreeTargetsCount;
			if ( freeTargetsCount == 0 )
			{
				return null;
			}

			// Picks the n-th free target, n uniform over free targets only.
			int randomTargetCount = UnityEngine.Random.Range( 0, freeTargetsCount );

			for ( int i = 0; i < targets.Length; ++i )
			{
				if ( targets[i].IsUnused )
				{
					if ( randomTargetCount == 0 )
					{
						return targets[i];
					}
					randomTargetCount--;
				}
			}
		}

		// Non-random mode, or a fallback: the first free target, or null.
		return System.Array.Find( targets , t => t.IsUnused );
	}

	protected override IEnumerator InternalExecuteAction(Npc npc)
	{
		//Finding the target
		NpcUsable target = FindFreeTarget();

		//If all the target are used
		while ( ( target == null ) && waitIfAllUsed ) 
		{
			yield return null;
			// When we're "unblocked" we have to look for a new target
			target = FindFreeTarget();
		}

		//Checking if we have a target
		if ( target == null )
		{
			onNoTargetFound.Invoke( npc );
			yield break;
		}

		//Before going to it, we set the target to its new user
		if ( target != null )
		{
			// Claimed before walking so other NPCs do not pick the same target on the way.
			target.SetUsedBy( npc );
			onTargetFound.Invoke( target );
		}

		//Going to current target
		NavMeshAgent nav = npc.GetComponent<NavMeshAgent>();
		IEnumerator goToDestination = NavMeshAgentUtils.GoToDestination( nav , target.transform.position , destinationRadius );
		while ( goToDestination.MoveNext() )
		{
			yield return goToDestination.Current;
		}
	}
}
