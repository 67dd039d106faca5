using UnityEngine;

/// <summary>
/// Add this to the StepsManager's GameObject to veto or remap requested step changes.
/// </summary>
public abstract class StepChangeRedirection : MonoBehaviour
{
	/// <summary>
	/// Returns the step to move to instead; returning oldStep cancels the change.
	/// </summary>
	public abstract int RedirectStepChange (int oldStep, int newStep);
	
	// just making sure subclass could override them
	protected virtual void Start () {}
}
