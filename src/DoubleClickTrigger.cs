/*
 * Turns pairs of pointer clicks into a double-click event. Each click is timed with real time, and
 * a second click within maxDeltaTime of the recorded one fires onDoubleClick and clears the
 * record, so a third click starts a fresh pair.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// A MonoBehaviour which invokes an event when scorrectly detected as a double-click.
/// </summary>

public class DoubleClickTrigger :
	MonoBehaviour,
	IPointerClickHandler
{
	public const float MAX_DELTA_TIME_MAX = 1f;

	[SerializeField, Range(0f, 1f)]
	private float maxDeltaTime = 0.35f;

	private float lastClickTime;

	public float MaxDeltaTime
	{
		get
		{
			return maxDeltaTime;
		}
		set
		{
			maxDeltaTime = Mathf.Clamp(value, 0f, MAX_DELTA_TIME_MAX);
		}
	}
	
	public UnityEvent onDoubleClick = new UnityEvent();

	void Awake()
	{
		// Negative infinity puts the very first click outside any window.
		lastClickTime = float.NegativeInfinity;
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		float newClickTime = Time.realtimeSinceStartup;
		// With 0.35 s, clicks at 10.0 s and 10.3 s fire; clicks at 10.0 s and 10.4 s fire nothing,
		// and 10.4 becomes the new first click.
		if (newClickTime <= lastClickTime + maxDeltaTime)
		{
			onDoubleClick.Invoke();
			lastClickTime = float.NegativeInfinity;
		}
		else
		{
			lastClickTime = newClickTime;
		}
	}
}
