/*
 * Passes when the NavMeshAgent's velocity is nonzero; a GameObject without an agent also passes.
 */
using UnityEngine;
using UnityEngine.AI;

public class IsMovingNavAgentCondition : GameObjectCondition
{
    protected override bool InternalTest(GameObject target)
	{
        NavMeshAgent agent = target.GetComponent<NavMeshAgent>();
        return agent == null || agent.velocity.sqrMagnitude > Mathf.Epsilon;
	}
}
