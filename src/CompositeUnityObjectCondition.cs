/*
 * Counts passing and failing child conditions for the Unity object and lets the
 * CompositeConditionType rule decide from those counts.
 */
using System.Collections.Generic;
using UnityEngine;

public class CompositeUnityObjectCondition : UnityObjectCondition
{
    public CompositeConditionType type;
    public List<UnityObjectCondition> conditions;

    protected override bool InternalTest(Object param)
    {
        return type.Test(conditions, param);
    }
}
