/*
 * Compares an incoming int against referenceValue using the chosen Condition, then raises onTrue
 * or onFalse with the tested value. Trigger and Invoke take the same path, and both
 * SetReferenceValue overloads go through the ReferenceValue property.
 */
using UnityEngine;

/// <summary>
/// Trigger dependent on tested value.
/// </summary>

public class IntConditionTrigger : MonoBehaviour
{
	public enum Condition
	{
		Always,
		/// <summary>
		/// Never has no case in Test and falls to the default, so it always yields false.
		/// </summary>
		Never,
		Equal,
		NotEqual,
		Lesser,
		LesserOrEqual,
		Greater,
		GreaterOrEqual,
		MultipleOf,
		DivisorOf
	}

	public int referenceValue = 0;
	
	[Header("Condition")]
	public Condition condition = Condition.Equal;
	
	[Header("Events")]
	public IntEvent onTrue = new IntEvent();
	public IntEvent onFalse = new IntEvent();

	/// <summary>
	/// Gets or sets the reference value.
	/// </summary>
	public int ReferenceValue
	{
		get
		{
			return referenceValue;
		}
		set
		{
			if (value != referenceValue)
			{
				referenceValue = value;
				Test(value);
			}
		}
	}

	public void SetReferenceValue(int value)
	{
		ReferenceValue = value;
	}

	public void SetReferenceValue(long value)
	{
		// Outside a checked context the cast keeps only the low 32 bits, so 4294967297 becomes 1.
		ReferenceValue = (int)value;
	}


	public void Trigger(int value)
	{
		Invoke(value);
	}

	public void Invoke(int value)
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

	public bool Test(int value)
	{
		switch (condition)
		{
			case Condition.Always: return true;
			case Condition.Equal: return value == referenceValue;
			case Condition.NotEqual: return !(value == referenceValue);
			case Condition.Lesser: return value < referenceValue;
			case Condition.LesserOrEqual: return value <= referenceValue;
			case Condition.Greater: return value > referenceValue;
			case Condition.GreaterOrEqual: return value >= referenceValue;
			// With reference 3, the value 9 passes and 10 fails. A zero reference makes % throw
			// DivideByZeroException.
			case Condition.MultipleOf: return value % referenceValue == 0;
			// The operands are swapped here: reference 12 accepts 4 and rejects 5, and a zero
			// value throws.
			case Condition.DivisorOf: return referenceValue % value == 0;
			default: return false;
		}
	}
}
