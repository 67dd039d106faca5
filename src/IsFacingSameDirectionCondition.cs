/*
 * Passes when this object's forward and the target's forward are less than 90 degrees apart.
 */
using UnityEngine;

public class IsFacingSameDirectionCondition : GameObjectCondition
{
	protected override bool InternalTest(GameObject target)
	{
		Vector3 forward = transform.forward;
		Vector3 otherForward = target.transform.forward;

		return Vector3.Dot( forward , otherForward ) > 0;
	}
}
