/*
 * Passes when the target's Properties component holds a nonzero int under propertyName; a missing
 * component or a missing entry counts as zero.
 */
using UnityEngine;

public class BoolPropertyCondition : GameObjectCondition {

    public string propertyName;

    protected override bool InternalTest(GameObject target)
    {
        return GetProperty(target) != 0;
    }

    public int GetProperty(GameObject target){
		var props = target.GetComponent<Properties>();
		if(props != null){ return props.GetInt(propertyName, 0); }
		return 0;
	}
}
