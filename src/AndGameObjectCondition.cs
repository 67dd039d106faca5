/*
 * Passes a GameObject only when every child condition passes it, stopping at the first failure; an
 * empty array passes.
 */
using UnityEngine;

public class AndGameObjectCondition : GameObjectCondition
{
	public GameObjectCondition[] conditions;

    protected override bool InternalTest(GameObject target)
	{
		for (int i=0; i<conditions.Length; i++)
			if (!conditions[i].Test(target))
				return false;
		return true;
	}
}
