using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A trigger which helps branching execution.
/// </summary>

public class BranchTrigger : MonoBehaviour
{
	public UnityEvent onTrue = new UnityEvent();
	public UnityEvent onFalse = new UnityEvent();
	
	/// <summary>
	/// Trigger the true or the false branch.
	/// </summary>
	/// <param name="value">If set to <c>true</c> value.</param>
	
	public bool Value
	{
		// Write-only, so events can bind to it as a setter. Every assignment fires a branch, even
		// when the value repeats.
		set
		{
			if (value)
			{
				onTrue.Invoke();
			}
			else
			{
				onFalse.Invoke();
			}
		}
	}
}
