/*
 * Listens only while enabled: subscribes with a replay when enabled, unsubscribes when disabled.
 */
using UnityEngine;

public abstract class StepsManagerListener : StepsManagerListenerBase
{
	protected virtual void OnEnable ()
	{
		StartListening ();
	}
	
	protected virtual void OnDisable ()
	{
		StopListening ();
	}
}
