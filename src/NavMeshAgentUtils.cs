using System.Collections;

using UnityEngine;
using UnityEngine.AI;

public static class NavMeshAgentUtils
{
	/// <summary>
	/// Sends the agent to the destination, then waits one physics step at a time until the agent
	/// is within radius of it.
	/// </summary>
	public static IEnumerator GoToDestination(NavMeshAgent nav, Vector3 destination, float radius)
	{
		nav.SetDestination( destination );
		while ( Vector3.Distance( nav.transform.position, destination ) > radius )
		{
			yield return new WaitForFixedUpdate();
		}
	}
}
