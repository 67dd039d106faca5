/*
 * Follows one pointer from press to release. Once a drag leaves the dead-zone circle around the
 * press point, the unit direction is fixed and a timed swipe begins. Each later drag step is
 * projected onto that direction, converted by pixelsPerUnit and reported with the elapsed fraction
 * of maxSwipeDuration. The swipe ends at most once per press: on release before the limit, or with
 * 1 when the limit is reached in OnDrag or Update.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class DirectionalSwipeTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
{
	[Header("Parameters")]
	public float deadZoneRadius = 20;
	public float maxSwipeDuration = 0.5f;
    public float pixelsPerUnit = 100f;

	[Header("Events")]
    public Vector2Event onBeginSwipe = new Vector2Event();
	public SwipeEvent onSwipe = new SwipeEvent();
	public FloatEvent onEndSwipe = new FloatEvent();

	[Serializable]
	public class SwipeEvent : UnityEvent<Vector2, float>
	{
	}

    /// <summary>
    /// -1 means no pointer is tracked; a second pointer is ignored until the first is released.
    /// </summary>
    int currentPointerId = -1;
    bool sliding;
    bool swipeEnded;
    /// <summary>
    /// Until a swipe starts this makes any relative time clamp to 1.
    /// </summary>
    float swipeStartTime = float.NegativeInfinity;
    Vector2 startPos;
	Vector2 lastPos;
	Vector2 swipeDirection;

    void OnValidate()
    {
        // Kept at least 1 so the magnitude divided by at 445 is never zero.
        deadZoneRadius = Mathf.Max(1f, deadZoneRadius);
        // Zero makes the relative time always 1, so a swipe ends on its first reported step.
        maxSwipeDuration = Mathf.Max(0, maxSwipeDuration);
    }

    void Update()
    {
		// Make sure that we call onEndSwipe exactly once
		if (sliding && GetRelativeSwipeTime() >= 1f)
			OnEndSwipe(1f);
    }

    float GetRelativeSwipeTime()
    {
        // With a duration of 0.5, 0.25 s after the start gives 0.5; 0.6 s gives 1.
        return maxSwipeDuration > 0 ? Mathf.Min(1f, (Time.realtimeSinceStartup - swipeStartTime) / maxSwipeDuration) : 1f;
    }

    public void OnPointerDown(PointerEventData evt)
    {
        if (currentPointerId < 0)
        {
            currentPointerId = evt.pointerId;
            lastPos = startPos = evt.position;
            sliding = false;
            swipeEnded = false;
        }
    }

    public void OnPointerUp(PointerEventData evt)
    {
        if (currentPointerId == evt.pointerId)
        {
            currentPointerId = -1;

			if (sliding)
			{
				float relativeTime = GetRelativeSwipeTime();
                // A release at or past the limit is left to Update, which ends the swipe with 1 on
                // its next frame, since sliding is still true.
                if (relativeTime < 1f)
                    OnEndSwipe(relativeTime);
			}
        }
    }

    public void OnDrag(PointerEventData evt)
    {
        if (swipeEnded || evt.pointerId != currentPointerId)
            return;

		Vector2 pos = evt.position;

		if (!sliding)
		{
            Vector2 delta = pos - startPos;
            float deltaMag = delta.magnitude;
            if (deltaMag >= deadZoneRadius)
                OnBeginSwipe(1f / deltaMag * delta);
		}

        // A drag that crosses the dead zone also reports its first step in the same call, measured
        // from lastPos.
        if (sliding)
        {
            float time = GetRelativeSwipeTime();

            // Remove velocity components that aren't aligned with the swipe
            Vector2 delta = pos - lastPos;
            // With direction (1,0), a step (5,3) becomes (5,0), and a backward step (-4,2) becomes
            // zero.
            delta = Mathf.Max(0, Vector2.Dot(delta, swipeDirection)) * swipeDirection;

            OnSwipe(delta, time);

            if (time >= 1f)
                OnEndSwipe(1f);
        }

		lastPos = pos;
    }

    void OnBeginSwipe(Vector2 direction)
    {
        swipeStartTime = Time.realtimeSinceStartup;
        swipeDirection = direction;
        sliding = true;
        onBeginSwipe.Invoke(direction);
    }

    void OnSwipe(Vector2 delta, float relativeTime)
    {
        // With 100 pixels per unit, a 50-pixel step is reported as 0.5.
        onSwipe.Invoke(delta / pixelsPerUnit, relativeTime);
    }

    void OnEndSwipe(float relativeTime)
    {
        onEndSwipe.Invoke(relativeTime);
        sliding = false;
        // swipeEnded blocks further drags until the next press clears it.
        swipeEnded = true;
    }
}
