using UnityEngine;
using UnityEngine.Events;

public abstract class StepsManagerListenerBase : MonoBehaviour
{
	[SerializeField]
	private StepsManager stepsManager;
	
	/// <summary>
	/// stepsManager, but at the time when the event was listened.
	/// </summary>
	/// <description>
	/// If stepsManager was null, this is the default manager which was listened, which can be different than what Default would return now after an onDefaultInstanceChanged
	/// event. 
	/// </description>
	private StepsManager listenedManager;
	
	public virtual StepsManager StepsManager
	{
		get
		{
			// An unset field means this follows StepsManager.Default.
			return stepsManager ?? StepsManager.Default;
		}
		set
		{
			if ((value != stepsManager))
			{
				// The step the listener last saw, or -1 when nothing was being listened to.
				int currentStep = object.ReferenceEquals (listenedManager, null) ? -1 : listenedManager.CurrentStep;
				StopListening ();
				stepsManager = value;
				// A new manager is not replayed from -1: the jump below reports it once.
				StartListening (value == null);
				
				// After rebinding, this reports the jump from the old manager's step to the new
				// one, when they differ.
				if (value != null && value.CurrentStep != currentStep)
				{
					OnStepChange (currentStep, value.CurrentStep);
				}
			}
		}
	}
	
	protected virtual void OnValidate ()
	{
		// Resetting to null and back forces a rebind, so an inspector change takes effect during
		// play mode.
		if (Application.isEditor && Application.isPlaying)
		{
			StepsManager temp = stepsManager;
			StepsManager = null;
			StepsManager = temp;
		}
	}
	
	protected void StartListening (bool replay = true)
	{
		if (stepsManager != null)
		{
			listenedManager = stepsManager;
		}
		else
		{
			listenedManager = StepsManager.Default;
			// Only listeners that use the default manager follow changes to the default instance.
			StepsManager.onDefaultInstanceChanged.AddListener (HandleDefaultStepManagerChange);
		}
		
		if (listenedManager != null)
		{
			listenedManager.onStepChange.AddListener (HandleStepChange);
			// Replays the current step with -1 as the old step, so a new listener starts in sync.
			if (replay)
				HandleStepChange (-1, listenedManager.CurrentStep);
		}
	}
	
	protected void StopListening ()
	{
		if (listenedManager != null)
		{
			listenedManager.onStepChange.RemoveListener (HandleStepChange);
		}
	
		// Must be called while stepsManager still holds its value from StartListening, or the
		// default-change listener is not removed.
		if (stepsManager == null)
		{
			StepsManager.onDefaultInstanceChanged.RemoveListener (HandleDefaultStepManagerChange);
		}
		
		listenedManager = null;
	}
	
	private void HandleStepChange (int oldStep, int newStep)
	{
		try
		{
			// Exceptions are logged rather than thrown, so one faulty listener does not stop the
			// other UnityEvent listeners.
			OnStepChange (oldStep, newStep);
		}
		catch (System.Exception e)
		{
			Debug.LogException (e);
		}
	}
	
	public abstract void OnStepChange (int oldStep, int newStep);
	
	private void HandleDefaultStepManagerChange ()
	{
		if (stepsManager == null)
		{
			StepsManager oldDefault = listenedManager;
			StepsManager newDefault = StepsManager.Default;
			
			StopListening ();
			// Replayed from -1 only when there was no default before; otherwise the step difference
			// below is the one notification.
			StartListening (object.ReferenceEquals (oldDefault, null));
			
			// Reports the step difference between the old and the new default instance, when both
			// exist.
			if (!object.ReferenceEquals (oldDefault, null) && !object.ReferenceEquals (newDefault, null) && oldDefault.CurrentStep != newDefault.CurrentStep)
			{
				OnStepChange(oldDefault.CurrentStep, newDefault.CurrentStep);
			}
		}
	}
}
