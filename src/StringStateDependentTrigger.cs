using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A MonoBehaviour process branching dependent on an internal state.
/// </summary>

public class StringStateDependentTrigger : MonoBehaviour
{
	[System.Serializable]
	public class Entry
	{
		public string state;
		public UnityEvent onInvoke = new UnityEvent();
	}

	[SerializeField]
	private List<Entry> stateDependentTriggers = new List<Entry>();

	[SerializeField]
	private string currentState = default(string);
	
	[SerializeField]
	private UnityEvent onUnknownState = new UnityEvent();

	public string CurrentState
	{
		get
		{
			return currentState;
		}
		set
		{
			currentState = value;
		}
	}
	
	/// <summary>
	/// Invoke the event corresponding to the current state.
	/// In case no such event exists, will fire the unknown state event.
	/// </summary>
	
	public void Invoke()
	{
		// The first entry whose state equals the current state wins, so later duplicates never
		// fire. String equality is ordinal and case-sensitive.
		Entry entry = stateDependentTriggers.Find(e => e.state == currentState);
		if (entry != null)
		{
			entry.onInvoke.Invoke();
		}
		else
		{
			onUnknownState.Invoke();
		}
	}
}
