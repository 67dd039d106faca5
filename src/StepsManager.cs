/*
 * Holds the current step and announces changes through onStepChange. A requested step is passed in
 * turn through every enabled StepChangeRedirection on the same GameObject, each seeing the
 * original old step and the previous one's result; the event fires only when the final step
 * differs from the current one.
 */
using UnityEngine;
using UnityEngine.Events;

public class StepsManager : Pulp.DefaultableBehaviour<StepsManager> 
{
	[System.Serializable]
	public class StepChangeEvent : UnityEvent<int,int>{}
	
	[SerializeField]
	private int currentStep;
	
	public StepChangeEvent onStepChange;
	
	private int lastStep = -1;
	
	public int CurrentStep
	{
		get
		{
			return currentStep;
		}
		set
		{
			if (value != currentStep)
			{
				int newStep = value;
				int oldStep = currentStep;
				
				// Example with AuthorizedSteps holding 0 and 2: from 0, a request for 1 comes back
				// as 0 and nothing fires; a request for 2 passes and fires (0, 2).
				foreach(StepChangeRedirection r in GetComponents<StepChangeRedirection>())
				{
				    if (r.enabled)
						newStep = r.RedirectStepChange (oldStep, newStep);
				}
				
				if (newStep != currentStep)
				{
					lastStep = currentStep = newStep;
					Logging.LogDebug (Logging.Default, "ON STEP CHANGE: old " + oldStep + ", new " + currentStep, this);
					onStepChange.Invoke (oldStep, currentStep);
				}
			}
		}
	}
	
	private void OnValidate()
	{
		// Inspector edits bypass the setter; the field is reset to lastStep, the last applied
		// step, and the new value is applied through CurrentStep.
		if (Application.isPlaying && currentStep != lastStep)
		{
			int temp = currentStep;
			currentStep = lastStep;
			CurrentStep = temp;
		}
	}
	
	public void PreviousStep()
	{
		CurrentStep = currentStep -  1;
	}
	
	public void NextStep()
	{
		CurrentStep = currentStep + 1;
	}
	
	public void PreviousStep(int minimum)
	{
		// At step 0 with minimum 0 the request is 0, equal to the current step, so nothing
		// happens.
		CurrentStep = Mathf.Max(minimum, currentStep - 1);
	}
	
	public void NextStep(int maximum)
	{
		CurrentStep = Mathf.Min(maximum, currentStep + 1);
	}
}
