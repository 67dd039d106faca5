/*
 * Redirection that rejects a change to any step not in authorizedSteps by keeping the old step.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AuthorizedSteps : StepChangeRedirection
{
	public List<int> authorizedSteps;
	
	public override int RedirectStepChange(int oldStep, int newStep)
	{
		return authorizedSteps.Contains (newStep) ? newStep : oldStep;
	}
}
