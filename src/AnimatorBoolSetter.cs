/*
 * Lets events with one string argument set a bool parameter on target. Reset fills target from the
 * same GameObject.
 */
using UnityEngine;

public class AnimatorBoolSetter : MonoBehaviour
{
	public Animator target;
	
	private void Reset()
	{
		target = GetComponent<Animator>();
	}

	public void SetTrue(string parameterName)
	{
		if (target != null) target.SetBool(parameterName, true);
	}

	public void SetFalse(string parameterName)
	{
		if (target != null) target.SetBool(parameterName, false);
	}

}
