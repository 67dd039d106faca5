/*
 * Polls all screen touches each frame, measures how far they spread around their shared centre,
 * and emits the change in that spread through onPinch, multiplied by scale over a screen
 * dimension. When the touch count changes, the first frame only marks the baseline dirty and the
 * next frame recomputes it. Pinch values therefore start on the third frame with a steady count.
 */
using UnityEngine;

/// <summary>
/// A simple anywhere pinch trigger.
/// </summary>

public class PinchAnywhereTrigger : MonoBehaviour
{
	public enum ScaleUnit
	{
		ScreenDiagonal,
		ScreenWidth,
		ScreenHeight,
	}

	[Header("Parameters")]
	public ScaleUnit scaleUnit;
	public float scale = 1000f;

	int touchCount;
	float standardDeviation;

	[Header("Events")]
	public FloatEvent onPinch = new FloatEvent();

	bool dirtySD = true;

	void OnEnable()
	{
		touchCount = 0;
		dirtySD = true;
	}

	void OnDisable()
	{
		touchCount = 0;
		dirtySD = true;
	}

	void Update()
	{
		Touch[] touches = Input.touches;
		if (touches.Length != touchCount)
		{
			touchCount = touches.Length;
			dirtySD = true;
		}
		else if (dirtySD)
		{
			standardDeviation = CalculateTouchesStandardDeviation(touches);
			dirtySD = false;
		}
		else if (touchCount >= 2)
		{
			float oldSD = standardDeviation;
			float newSD = CalculateTouchesStandardDeviation(touches);
			if (!Mathf.Approximately(oldSD, newSD))
			{
				standardDeviation = newSD;
				onPinch.Invoke((newSD - oldSD) * GetScale());
			}
		}
	}

	float GetScale()
	{
		float unit = 1F;
		switch (scaleUnit)
		{
			case ScaleUnit.ScreenWidth:
				unit = (float)Screen.width;
				break;
			case ScaleUnit.ScreenHeight:
				unit = (float)Screen.height;
				break;
			case ScaleUnit.ScreenDiagonal:
				unit = new Vector2((float)Screen.width, (float)Screen.height).magnitude;
				break;
		}
		// Max(1, unit) keeps a zero-sized screen from dividing by zero. With ScreenWidth on a
		// 1920-pixel screen, scale 1000 gives about 0.52 per pixel of spread.
		return scale / Mathf.Max(1F, unit);
	}

	float CalculateTouchesStandardDeviation(Touch[] touches)
	{
		int count = touches.Length;
		if (count < 2)
		{
			// Fewer than two touches give zero, which also keeps the centroid step from dividing
			// by zero.
			return 0F;
		}
		else
		{
			Vector2 center = Vector2.zero;
			for (int i = count - 1; i >= 0; --i)
			{
				center += touches[i].position;
			}
			center = center * (1F / (float)count);
			float sum = 0F;
			for (int i = count - 1; i >= 0; --i)
			{
				sum += (touches[i].position - center).sqrMagnitude;
			}
			// This is the root of the summed squared distances, without dividing by the count.
			// Touches at (0,0) and (100,0) give centre (50,0), sum 5000 and a result of about
			// 70.7.
			return Mathf.Sqrt(sum);
		}
	}
}
