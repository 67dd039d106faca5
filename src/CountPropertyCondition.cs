/*
 * Passes when the target's Properties int under propertyName is strictly greater than cap; no
 * component or no entry reads as zero.
 */
using UnityEngine;

public class CountPropertyCondition : GameObjectCondition {

    public string propertyName;
    public int cap;

    protected override bool InternalTest(GameObject target)
    {
        return GetProperty(target) > cap;
    }

    public int GetProperty(GameObject target){
		var props = target.GetComponent<Properties>();
		if(props != null){ return props.GetInt(propertyName, 0); }
		return 0;
	}
}
