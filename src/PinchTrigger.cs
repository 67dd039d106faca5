/*
 * Tracks pointers pressed on this object by pointer id and reports changes in their spread around
 * their centre through onPinch, divided by pixelsPerUnit. Pointer down and up recompute the
 * baseline at once, while drags only move stored positions. Update compares the spread with the
 * baseline once a drag has been seen, so a press or release alone emits nothing.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A MonoBehaviour reporting pinch,
/// positive if things are spreading apart,
/// negative otherwise.
/// </summary>

public class PinchTrigger
	: MonoBehaviour
		, IPointerDownHandler
		, IPointerUpHandler
		, IDragHandler
{
	private class Touch
	{
		public int id;
		public Vector2 position;

		public Touch(int id)
		{
			this.id = id;
		}
	}

	[Header("Parameters")]
	public float pixelsPerUnit = 100f;

	[Header("Events")]
	public FloatEvent onPinch = new FloatEvent();

	private List<Touch> touches = new List<Touch>();
	private float standardDeviation;

	/// <summary>
	/// Set by the first drag and cleared only by Reset, which runs on enable and disable.
	/// </summary>
	private bool dragged = false;

	void OnEnable()
	{
		Reset();
	}

	void OnDisable()
	{
		Reset();
	}

	void Update()
	{
		// With fewer than two tracked pointers the baseline stays as it is and no event fires.
		if (dragged && touches.Count >= 2)
		{
			float oldSD = standardDeviation;
			float newSD = CalculateTouchesStandardDeviation();
			if (!Mathf.Approximately(oldSD, newSD))
			{
				standardDeviation = newSD;
				onPinch.Invoke((newSD - oldSD) / pixelsPerUnit);
			}
		}
	}

	void Reset()
	{
		touches.Clear();
		standardDeviation = 0f;
		dragged = false;
	}

	public void OnPointerDown(PointerEventData evt)
	{
		UpdateTouchPosition(evt);
		UpdateStandardDeviation();
	}

	public void OnPointerUp(PointerEventData evt)
	{
		int id = evt.pointerId;
		touches.RemoveAll(t => t.id == id);
		UpdateStandardDeviation();
	}

	public void OnDrag(PointerEventData evt)
	{
		UpdateTouchPosition(evt);
		dragged = true;
	}

	void UpdateTouchPosition(PointerEventData evt)
	{
		int id = evt.pointerId;
		Touch touch = touches.Find(t => t.id == id);
		if (touch == null)
		{
			touches.Add(touch = new Touch(id));
		}
		// A new id adds an entry; a repeated id moves the existing one.
		touch.position = evt.position;
	}

	void UpdateStandardDeviation()
	{
		standardDeviation = CalculateTouchesStandardDeviation();
	}

	float CalculateTouchesStandardDeviation()
	{
		int count = touches.Count;
		if (count < 2)
		{
			return 0f;
		}
		else
		{
			Vector2 center = Vector2.zero;
			for (int i = count - 1; i >= 0; --i)
			{
				center += touches[i].position;
			}
			center = center * (1F / count);
			float sum = 0f;
			for (int i = count - 1; i >= 0; --i)
			{
				sum += (touches[i].position - center).sqrMagnitude;
			}
			// Two pointers spread from 100 to 200 pixels apart raise this from about 70.7 to
			// 141.4. At 100 pixels per unit, that emits 0.707.
			return Mathf.Sqrt(sum);
		}
	}
}
