using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Like its base class, but with permanent listening. Subclasses should support disablation.
/// </summary>
public abstract class StepsManagerPermanentListener : StepsManagerListenerBase
{
	/// <summary>
	/// Listens from Start until OnDestroy, whatever the enabled state.
	/// </summary>
	protected virtual void Start ()
	{
		StartListening ();
	}
	
	protected virtual void OnDestroy ()
	{
		StopListening ();
	}
}
