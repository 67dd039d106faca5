/*
 * Counts pointers held down on this object by pointer id through the down and up callbacks and
 * reports the count on each change. Enabling always reports zero; disabling reports zero only when
 * pointers were held.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using Pulp;

/// <summary>
/// A P.O.C. MonoBehaviour reporting touch count through UnityEvents.
/// </summary>

public class TouchCountTrigger
	: MonoBehaviour
	, IPointerDownHandler
	, IPointerUpHandler
{
	public IntEvent onTouchCountChange = new IntEvent();

	List<int> touches = new List<int>();
	
	public int CurrentCount
	{
		get { return touches.Count; }
	}
	
	void OnEnable()
	{
		touches.Clear();
		onTouchCountChange.Invoke(0);
	}

	void OnDisable()
	{
		if (touches.Count > 0)
		{
			touches.Clear();
			onTouchCountChange.Invoke(0);
		}
	}

	public void OnPointerDown(PointerEventData evt)
	{
		// The count is reported only when AddIfNotContained returns true.
		if (touches.AddIfNotContained(evt.pointerId))
		{
			onTouchCountChange.Invoke(touches.Count);
		}
	}

	public void OnPointerUp(PointerEventData evt)
	{
		// An up for an id never recorded, such as a press begun while disabled, removes nothing
		// and fires no event.
		if (touches.Remove(evt.pointerId))
		{
			onTouchCountChange.Invoke(touches.Count);
		}
	}
}
