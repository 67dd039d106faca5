/*
 * Passes when any child condition passes, stopping at the first success; an empty array fails.
 */
using UnityEngine;

public class OrGameObjectCondition : GameObjectCondition
{
	public GameObjectCondition[] conditions;

    protected override bool InternalTest(GameObject target)
	{
		for (int i=0; i<conditions.Length; i++)
			if (conditions[i].Test(target))
				return true;
		return false;
	}
}
