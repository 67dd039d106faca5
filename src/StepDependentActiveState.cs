/*
 * Listens permanently, so an inactive GameObject is reactivated when the step enters activeSteps.
 */
using UnityEngine;
using System.Collections.Generic;

public class StepDependentActiveState : StepsManagerPermanentListener 
{
	public List<int> activeSteps;
	
	
	public override void OnStepChange(int oldStep, int newStep)
	{
		if(gameObject != null)
			gameObject.SetActive(activeSteps.Contains(newStep));
	}
}
