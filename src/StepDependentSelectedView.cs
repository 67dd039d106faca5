/*
 * Selects the view whose list index equals the new step; any step outside the list, including -1,
 * clears the selection.
 */
using UnityEngine;
using System.Collections.Generic;
using Pulp;

public class StepDependentSelectedView : StepsManagerListener
{
	public ViewStack viewStack;
	public List<GameObject> stepByStepView;
	
	public override void OnStepChange (int oldStep, int newStep)
	{
		if (newStep >= 0 && newStep < stepByStepView.Count)
		{
			viewStack.SelectedView = stepByStepView[newStep];
		}
		else
		{
			viewStack.SelectedView = null;
		}
	}
}
