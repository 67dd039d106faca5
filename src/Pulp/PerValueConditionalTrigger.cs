using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Pulp
{
	/// <summary>
	/// This an entry in a PerValueConditionalTrigger.
	/// </summary>

	[Serializable]
	public class PerValueConditionalTriggerEntry<T>
	{
		public T[] values;
		public UnityEvent onIsCurrentValue = new UnityEvent();
	}

	/// <summary>
	/// A trigger that invokes events depending on a set of predefined values.
	/// </summary>

	public class PerValueConditionalTrigger<T, ENTRY>
		: MonoBehaviour
			where ENTRY : PerValueConditionalTriggerEntry<T>
	{
		[Header("Specific Values Events")]
		public List<ENTRY> entries = new List<ENTRY>();
		
		[Header("Other Value Event")]
		public UnityEvent onIsOtherValue = new UnityEvent();
		
		/// <summary>
		/// Invoke events when the given value matches or not one of the predefined values.
		/// </summary>
		/// <param name="value">Value to be compared.</param>

		public void Invoke(T value)
		{
			// Set when any entry matches.
			bool isOtherPlatform = false;
			foreach (var e in entries)
			{
				// Every matching entry fires, not just the first. Values listed in several entries
				// fire several events.
				if (ArrayUtils.Contains(e.values, value))
				{
					isOtherPlatform = true;
					e.onIsCurrentValue.Invoke();
				}
			}
			// The fallback fires only when no entry matched.
			if (! isOtherPlatform)
			{
				onIsOtherValue.Invoke();
			}
		}
		
		
		public void InvokeOnIsOtherValue()
		{
			onIsOtherValue.Invoke();
		}
	}

	/// <summary>
	/// A serializable entry dedicated to strings.
	/// </summary>

	[Serializable]
	public class StringValueConditionalTriggerEntry : PerValueConditionalTriggerEntry<string>
	{
	}

	/// <summary>
	/// A StringValueConditionalTrigger which uses strings as compared values.
	/// </summary>

	public class StringValueConditionalTrigger :
		PerValueConditionalTrigger<string, StringValueConditionalTriggerEntry>
	{
	}
}
