using UnityEngine;

/// <summary>
/// Trigger dependent on tested float value.
/// </summary>

public class FloatConditionTrigger : MonoBehaviour
{
	public enum Condition
	{
		Always,
		Never,
		Equal,
		NotEqual,
		Lesser,
		LesserOrEqual,
		Greater,
		GreaterOrEqual,
		Approximately,
		NotApproximately
	}

	public float referenceValue = 0f;
	
	[Header("Condition")]
	public Condition condition = Condition.Equal;
	
	[Header("Events")]
	public FloatEvent onTrue = new FloatEvent();
	public FloatEvent onFalse = new FloatEvent();

	/// <summary>
	/// Triggers if the tested value meets the expectations.
	/// </summary>
	/// <param name="value">Value.</param>
	
	public void Trigger(float value)
	{
		if (Test(value))
		{
			onTrue.Invoke(value);
		}
		else
		{
			onFalse.Invoke(value);
		}
	}

	/// <summary>
	/// Test the specified value against current settings.
	/// </summary>
	/// <param name="value">Value to be tested.</param>
	
	public bool Test(float value)
	{
		switch (condition)
		{
			// Never has no case of its own, so it falls to default and returns false.
			case Condition.Always: return true;
			// Exact float comparison: 0.1f+0.2f may differ from 0.3f. Use Approximately for
			// computed values.
			case Condition.Equal: return value == referenceValue;
			case Condition.NotEqual: return !(value == referenceValue);
			case Condition.Lesser: return value < referenceValue;
			case Condition.LesserOrEqual: return value <= referenceValue;
			case Condition.Greater: return value > referenceValue;
			case Condition.GreaterOrEqual: return value >= referenceValue;
			// Mathf.Approximately allows a tolerance relative to the operands' magnitude.
			case Condition.Approximately: return Mathf.Approximately(value, referenceValue);
			case Condition.NotApproximately: return !Mathf.Approximately(value, referenceValue);
			default: return false;
		}
	}
}
