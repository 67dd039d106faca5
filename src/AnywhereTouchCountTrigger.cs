/*
 * Polls the device touch count each frame and raises onTouchCountChange only when it differs from
 * the last value; disabling reports zero.
 */
using UnityEngine;

/// <summary>
/// A simple anywhere touch count trigger.
/// </summary>

public class AnywhereTouchCountTrigger : MonoBehaviour
{
	public IntEvent onTouchCountChange = new IntEvent();

	int touchCount;
	
	public int CurrentCount
	{
		get
		{
			return touchCount;
		}
		set
		{
			if (value != touchCount)
			{
				touchCount = value;
				onTouchCountChange.Invoke(value);
			}
		}
	}

	void Update()
	{
		CurrentCount = Input.touchCount;
	}

	void OnEnable()
	{
		// Zeroing the field first makes the next assignment fire whenever touches are already down
		// at enable time.
		touchCount = 0;
		CurrentCount = Input.touchCount;
	}

	void OnDisable()
	{
		CurrentCount = 0;
	}
}
