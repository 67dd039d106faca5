/*
 * Base classes for components that rank a parameter with an int; the generic form casts an untyped
 * argument to PARAM and forwards it to the typed overload.
 */
using UnityEngine;

public abstract class PriorityProvider : MonoBehaviour {
	public abstract int GetPriority(object param);
}
public abstract class PriorityProvider<PARAM> : PriorityProvider {
	public abstract int GetPriority(PARAM param);

	public override int GetPriority(object param){
		return GetPriority((PARAM)param);
	}
}
