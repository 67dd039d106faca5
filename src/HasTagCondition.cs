/*
 * Passes a non-null GameObject whose tag equals checkTag exactly.
 */
using UnityEngine;

public class HasTagCondition : GameObjectCondition
{
	[Tag]
	public string checkTag;

    protected override bool InternalTest(GameObject target)
	{
		return target != null && target.tag == checkTag;
	}
}
