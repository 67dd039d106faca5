using UnityEngine;

/// <summary>
/// Relays a SiblingIndexChangeNotifier's event through its own onSiblingIndexChange while the
/// component is enabled. Listening starts in OnEnable and stops in OnDisable. registeredTarget
/// records which notifier currently holds the listener, so it can be removed even after target has
/// changed.
/// </summary>
public class SiblingIndexChangeNotifierListener : MonoBehaviour
{
	[Header("Target")]
	[SerializeField]
	private SiblingIndexChangeNotifier target;
	private SiblingIndexChangeNotifier registeredTarget;
	
	[Header("Events")]
	public IntEvent onSiblingIndexChange = new IntEvent();
	
	public SiblingIndexChangeNotifier Target
	{
		get{return target;}
		set
		{
			// Reassigning the same notifier does nothing. A new one is subscribed at once only
			// while the component is active and enabled; otherwise OnEnable subscribes it later.
			if(value == target)
				return;
			
			target = value;
			if(isActiveAndEnabled)
			{
				StartListening();
			}
		}
	}
	
	void OnValidate()
	{
	}
	void OnEnable()
	{
		StartListening();
	}
	void OnDisable()
	{
		StopListening();
	}
	
	/// <summary>
	/// Removes any earlier subscription first, so a listener is never added twice. It then sends
	/// the target's current index immediately, so listeners do not wait for the next change.
	/// </summary>
	void StartListening()
	{
		StopListening();
		if(target != null)
		{
			target.onSiblingIndexChange.AddListener(OnSiblingIndexChange);
			registeredTarget = target;
			
			OnSiblingIndexChange(target.transform.GetSiblingIndex());
		}
	}
	void StopListening()
	{
		// don't use the target directly in the case it changed at runtime
		if(registeredTarget != null)
		{
			registeredTarget.onSiblingIndexChange.RemoveListener(OnSiblingIndexChange);
			registeredTarget = null;
		}
	}
	
	public void OnSiblingIndexChange(int index)
	{
		onSiblingIndexChange.Invoke(index);
	}
}
