/*
 * Counts passing and failing child conditions for the GameObject and lets the
 * CompositeConditionType rule decide from those counts.
 */
using System.Collections.Generic;
using UnityEngine;

public class CompositeGameObjectCondition : GameObjectCondition
{
    public CompositeConditionType type;
    public List<GameObjectCondition> conditions;

    protected override bool InternalTest(GameObject go)
    {
        return type.Test(conditions, go);
    }
}
