/*
 * Invokes per-step IntEvents indexed by step number: the exit event at the old step's index, then
 * the enter event at the new step's index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class StepsTrigger : StepsManagerListener
{
	public List<IntEvent> enterStepEvents;
	public List<IntEvent> exitStepEvents;
	
	public override void OnStepChange (int oldStep, int newStep)
	{
		InvokeEvent (exitStepEvents, oldStep);
		InvokeEvent (enterStepEvents, newStep);
	}
    
    private void InvokeEvent(List<IntEvent> events, int step)
    {
        // Out-of-range steps, such as the -1 replayed on enable, and null slots are skipped.
        if (step >= 0 && step < events.Count)
        {
            var evt = events[step];
            if (evt != null)
                evt.Invoke(step);
        }
    }
}
