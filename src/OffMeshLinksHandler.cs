/*
 * Watches a NavMeshAgent for upcoming off-mesh links and suspends its normal path following while
 * it crosses one. A coroutine waits until the agent is within beginDistance of its steering point,
 * then stops it. It records the start point, the far end of the link and the distance between them
 * in shared protected fields, and raises the arrive events. Once the agent is within endDistance
 * of the far end, it repaths, resumes and raises the leave events. The crossing movement itself is
 * left to listeners or subclasses.
 */
using System;
using System.Collections;

using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;

[RequireComponent(typeof(NavMeshAgent))]
public class OffMeshLinksHandler : MonoBehaviour
{
	#region Events

	[Serializable]
	public class OffMeshLinkAgentEvent : UnityEvent<OffMeshLink> { }

	#endregion events

	[SerializeField] protected OffMeshLinkAgentEvent onArrivedOnOffMeshLink = null;
	[SerializeField] protected OffMeshLinkAgentEvent onLeaveOnOffMeshLink = null;


	/// <summary>
	/// Both distances are measured on the horizontal plane only, so height is ignored.
	/// </summary>
	public float beginDistance = 1.5f;
	public float endDistance = .5f;


	protected NavMeshAgent navMeshAgent   = null;
	protected Rigidbody    rigidBodyAgent = null;

	protected Vector3 position    = default(Vector3);
	protected Vector3 destination = default(Vector3);
	protected float   pathDistance = 0;

	/// <summary>
	/// Horizontal position only; y is dropped so height differences don't count toward the link
	/// distances.
	/// </summary>
	protected Vector2 AgentPos2D => new Vector2( transform.position.x , transform.position.z );


	private void Awake()
	{
		navMeshAgent   = GetComponent<NavMeshAgent>();
		rigidBodyAgent = GetComponent<Rigidbody>();
	}

	protected virtual void OnArrivedOnOffMeshLink(OffMeshLink offMeshLink)
	{ }

	protected virtual void OnLeaveOnOffMeshLink(OffMeshLink offMeshLink)
	{ }

	/// <summary>
	/// Runs as a coroutine for the component's whole lifetime and polls once per physics step.
	/// </summary>
	private IEnumerator Start()
	{
		while ( true )
		{
			OffMeshLink offMeshLink = navMeshAgent.nextOffMeshLinkData.offMeshLink;

			if ( offMeshLink != null )
			{
				// Move along the path until the agent is very close to the off-mesh link
				Vector2 steeringPos = new Vector2( navMeshAgent.steeringTarget.x , navMeshAgent.steeringTarget.z );
				while ( Vector2.Distance( AgentPos2D , steeringPos ) > beginDistance )
				{
					yield return new WaitForFixedUpdate();
				}

				// The agent is stopped before the arrive events, so its own steering does not
				// compete with whatever moves it across.
				navMeshAgent.Stop();
				position = transform.position;
				destination = GetDestination( offMeshLink );
				// pathDistance is kept for subclasses, which derive the crossing speed from it.
				pathDistance = Vector3.Distance( position , destination );

				onArrivedOnOffMeshLink.Invoke( offMeshLink );
				OnArrivedOnOffMeshLink( offMeshLink );

				Vector2 destination2D = new Vector2( destination.x , destination.z );
				while ( Vector2.Distance( AgentPos2D , destination2D ) > endDistance )
				{
					yield return new WaitForFixedUpdate();
				}

				// Asking again for the same destination makes the agent recompute from its new side of
				// the link instead of replaying the old link (ResetPath would drop the destination).
				navMeshAgent.SetDestination( navMeshAgent.destination );
				navMeshAgent.Resume();

				onLeaveOnOffMeshLink.Invoke( offMeshLink );
				OnLeaveOnOffMeshLink( offMeshLink );
			}

			yield return new WaitForFixedUpdate();
		}
	}
	/// <summary>
	/// The destination is the link end farther from the steering target. For example, steering 1 m
	/// from the start and 9 m from the end picks the end.
	/// </summary>
	private Vector3 GetDestination(OffMeshLink offMeshLink)
	{
		float distanceToStart = Vector3.Distance( navMeshAgent.steeringTarget , offMeshLink.startTransform.position );
		float distanceToEnd = Vector3.Distance( navMeshAgent.steeringTarget , offMeshLink.endTransform.position );
		return ( distanceToStart < distanceToEnd ) ? offMeshLink.endTransform.position : offMeshLink.startTransform.position;
	}
}
