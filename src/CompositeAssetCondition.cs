/*
 * Combines child asset conditions by counting how many pass for the asset, then applying the
 * chosen CompositeConditionType rule to those counts.
 */
using System.Collections.Generic;

[UnityEngine.CreateAssetMenu(menuName = "AssetCondition/CompositeAssetCondition")]
public class CompositeAssetCondition : AssetCondition
{
    public CompositeConditionType type;
    public List<AssetCondition> conditions;

    protected override bool InternalTest(UnityEngine.Object asset)
    {
        return type.Test(conditions, asset);
    }
}
