using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

/// <summary>
/// A MonoBehaviour executing actions.
/// </summary>

public class ActionTrigger : MonoBehaviour
{
	/// <summary>
	/// Keeps values saved under the old field name, so existing scenes keep their wiring after the
	/// rename.
	/// </summary>
	[FormerlySerializedAs("onAction")]
	public UnityEvent onInvoke = new UnityEvent();
	
	/// <summary>
	/// Execute the action.
	/// </summary>
	
	[Obsolete("Execute() is obsolete, please use Invoke() instead")]
	public void Execute()
	{
		// Kept as a forwarder so existing callers still fire the same event.
		Invoke();
	}

	/// <summary>
	/// Execute the action.
	/// </summary>
	
	public void Invoke()
	{
		onInvoke.Invoke();
	}
}
