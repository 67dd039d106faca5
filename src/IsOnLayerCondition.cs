/*
 * Passes when the GameObject's layer bit is set in layerMask; layer 8 tests bit 256.
 */
using UnityEngine;

public class IsOnLayerCondition : GameObjectCondition
{
	public LayerMask layerMask;

    protected override bool InternalTest(GameObject target)
	{
        return (layerMask.value & (1 << target.layer)) != 0;
	}
}
