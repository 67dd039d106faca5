using UnityEngine;

/// <summary>
/// A trigger MonoBehaviour reporting mouse wheel events.
/// </summary>

public class MouseWheelTrigger : MonoBehaviour
{
	[Header("Parameters")]
	public float pixelsPerUnit = 100f;

	[Header("Events")]
	public FloatEvent onScroll = new FloatEvent();

	/// <summary>
	/// Gets or sets the number of pixel per unit coefficient.
	/// </summary>
	public float PixelPerUnit
	{
		get { return pixelsPerUnit; }
		set { pixelsPerUnit = value; }
	}

	void Update()
	{
		Vector2 delta = Input.mouseScrollDelta;
		if (delta.y != 0)
		{
			// Example: a wheel delta of 1 with 100 pixels per unit gives 0.01.
			float amount = delta.y / pixelsPerUnit;
			onScroll.Invoke(amount);
		}
	}
}
