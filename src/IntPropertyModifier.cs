/*
 * Applies value to the int property named propertyName on a target's Properties component, either
 * setting it, adding it or subtracting it. Each action accepts a Component or a GameObject. A
 * Component that is itself Properties is used directly; otherwise the Properties on its GameObject
 * is looked up. A target without one is ignored.
 */
using UnityEngine;

public class IntPropertyModifier : MonoBehaviour {

	public string propertyName;
	public int value;

	public void Set(Component target){
		if(target is Properties){
			InternalSet((Properties)target);
		} else {
			InternalSet(target.GetComponent<Properties>());
		}
	}

	public void Set(GameObject target){
		InternalSet(target.GetComponent<Properties>());
	}

	private void InternalSet(Properties props){
		if(props != null){
			props.SetInt(propertyName, value);
		}
	}

	public void Increment(Component target){
		if(target is Properties){
			InternalIncrement((Properties)target);
		} else {
			InternalIncrement(target.GetComponent<Properties>());
		}
	}

	public void Increment(GameObject target){
		InternalIncrement(target.GetComponent<Properties>());
	}

	private void InternalIncrement(Properties props){
		if(props != null){
			// An absent property counts as zero, so incrementing by 3 stores 3; the change event
			// fires through SetInt only if the value differs.
			props.IncreaseInt(propertyName, value);
		}
	}

	public void Decrement(Component target){
		if(target is Properties){
			InternalDecrement((Properties)target);
		} else {
			InternalDecrement(target.GetComponent<Properties>());
		}
	}

	public void Decrement(GameObject target){
		InternalDecrement(target.GetComponent<Properties>());
	}

	private void InternalDecrement(Properties props){
		if(props != null){
			props.DecreaseInt(propertyName, value);
		}
	}

}
