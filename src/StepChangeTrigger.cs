/*
 * Forwards every step change as exit(old) then enter(new), skipped while inactive unless
 * listenWhileInactive; listening starts at Start with a replay from -1.
 */
using UnityEngine;
using UnityEngine.Events;

public class StepChangeTrigger : StepsManagerPermanentListener 
{
	public bool listenWhileInactive = false;
	public IntEvent onExitStep;
	public IntEvent onEnterStep;
	
	public override void OnStepChange(int oldStep, int newStep)
	{
		if (listenWhileInactive || isActiveAndEnabled)
		{
			onExitStep.Invoke (oldStep);
			onEnterStep.Invoke (newStep);
		}
	}
}
