/*
 * Fires per-step UnityEvents as the watched StepsManager moves: first the exit event of the entry
 * for the old step, then the enter event of the entry for the new step, only while this component
 * is enabled.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class SpecificStepsTrigger : StepsManagerListener
{
	[Serializable]
	public class Entry
	{
		public int step;
		public UnityEvent onEnterStep = new UnityEvent ();
		public UnityEvent onExitStep = new UnityEvent ();
	}
	
	public List<Entry> steps = new List<Entry> ();
	
	protected override void OnValidate ()
	{
		base.OnValidate ();
		steps.Sort (delegate (Entry s1, Entry s2) {
				return s1.step.CompareTo (s2.step);
		});
	}
	
	public override void OnStepChange (int oldStep, int newStep)
	{
		// Find returns the first match, so with duplicate step numbers only the first entry fires;
		// an unmatched step, such as the -1 replayed on enable, fires nothing.
		Entry oldEntry = steps.Find (delegate (Entry s) {
				return s.step == oldStep;
		});
		
		if (oldEntry != null)
		{
			oldEntry.onExitStep.Invoke ();
		}
		
		Entry newEntry = steps.Find (delegate (Entry s) {
				return s.step == newStep;
		});
		
		if (newEntry != null)
		{
			newEntry.onEnterStep.Invoke ();
		}
	}
}
