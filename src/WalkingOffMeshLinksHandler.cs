/*
 * Moves the agent across an off-mesh link by interpolating from the recorded start toward the far
 * end at the agent's speed, keeping its height. When it leaves the link, the velocity it had on
 * arrival is restored.
 */
using UnityEngine;
using UnityEngine.AI;
using System.Collections;

[RequireComponent(typeof(NavMeshAgent))]
public class WalkingOffMeshLinksHandler : OffMeshLinksHandler
{
	IEnumerator currentMove;
	OffMeshLink offMeshLink;
	Vector3 velocity;


	protected override void OnArrivedOnOffMeshLink(OffMeshLink offMeshLink)
	{
		if ( currentMove == null )
		{
			velocity = navMeshAgent.velocity;
			currentMove = KeepWalking();
			StartCoroutine( currentMove );
		}
		else
		{
			Debug.LogError( "[OffMeshLinkBridge] Coroutine is already launched" );
		}
	}

	protected override void OnLeaveOnOffMeshLink(OffMeshLink offMeshLink)
	{
		if ( currentMove != null )
		{
			StopCoroutine( currentMove );
			navMeshAgent.velocity = velocity;
			currentMove = null;
		}
		else
		{
			Debug.LogError( "[OffMeshLinkBridge] Coroutine is already stopped" );
		}
	}

	IEnumerator KeepWalking()
	{
		float delta = 0;
		// interval is crossings per second: 6 m at speed 3 gives 0.5, so delta reaches 1 after 2
		// seconds.
		float interval = 1f / ( pathDistance / navMeshAgent.speed );
		while ( true )
		{
			MoveNext( delta );
			delta += Time.fixedDeltaTime * interval;
			yield return new WaitForFixedUpdate();
		}
	}

	void MoveNext(float delta)
	{
		// Lerp clamps delta at 1, so the agent holds at the end point until the base class ends
		// the move.
		Vector3 nPosition = Vector3.Lerp( position , destination , delta );
		nPosition.y = transform.position.y;
		// With a Rigidbody the move goes through physics; otherwise the transform is set directly.
		if (rigidBodyAgent == null)
		{
			navMeshAgent.transform.position = nPosition;
		}
		else
		{
			rigidBodyAgent.MovePosition( nPosition );
		}
	}
}
