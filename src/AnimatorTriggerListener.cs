/*
 * While enabled, subscribes to an AnimatorTrigger and routes each message to every MessageEvent
 * with that text. It calls onOtherMessage when none matches, and always calls onAnyMessage
 * afterwards.
 */
using UnityEngine;

public class AnimatorTriggerListener : MonoBehaviour
{
	[Header("Target")]
	[SerializeField]
	private AnimatorTrigger target; //this is Serialized to set in editor

	private AnimatorTrigger registeredTarget; //this is the original register target

	public AnimatorTrigger Target
	{
		get { return target; }
		set
		{
			// Re-subscribes at once when active; otherwise OnEnable subscribes later.
			if (value == target) return;

			target = value;
			if (isActiveAndEnabled) StartListening();
		}
	}

	[Header("Events")]
	public MessageEvent[] onSpecificMessage = new MessageEvent[0];
	public StringEvent onOtherMessage = new StringEvent();
	public StringEvent onAnyMessage = new StringEvent();


	[System.Serializable]
	public class MessageEvent
	{
		public string message;
		public StringEvent onInvoke = new StringEvent();
		public void Invoke()
		{
			onInvoke.Invoke(message);
		}
	}

	private void OnValidate()
	{
	}

	private void OnEnable()
	{
		StartListening();
	}

	private void OnDisable()
	{
		StopListening();
	}

	private void StartListening()
	{
		// Unsubscribing first keeps a restart or a target change from leaving the listener on two
		// triggers.
		StopListening();
		if (target != null)
		{
			target.onInvoke.AddListener(OnInvoke);
			registeredTarget = target; //do this to keep registered as the target so unlistening it removes the right target
		}
	}

	private void StopListening()
	{
		if (registeredTarget != null)
		{
			registeredTarget.onInvoke.RemoveListener(OnInvoke);
			registeredTarget = null;
		}
	}

	public void OnInvoke(string message)
	{		
		bool countNotResolved = true;

		// Every matching entry fires. For example, with entries "Hit", "Hit" and "End", the
		// message "Hit" invokes both Hit entries, skips onOtherMessage, then invokes onAnyMessage.
		for (int i = 0, count = onSpecificMessage.Length; i < count; ++i)
		{
			if (onSpecificMessage[i].message == message)
			{
				countNotResolved = false;
				onSpecificMessage[i].Invoke();
			}
		}

		if (countNotResolved) onOtherMessage.Invoke(message);
		onAnyMessage.Invoke(message);
	}
}
