using System;
using System.Collections.Generic;

/// <summary>
/// Comparer based on a delegate function.
/// Warning: This comparer may need to be contained in a field, because it may be gone without references by garbage
/// collector in case the delegate method belongs to a reference type.
/// </summary>
public class DelegateComparer <T> : IComparer<T> {

	public Comparison <T> comparison;
	
	public DelegateComparer (Comparison <T> comparison)
	{
		this.comparison = comparison;
	}

	public int Compare (T x, T y)
	{
		// A null comparison throws only when Compare is called, not at construction.
		return comparison (x, y);
	}
}
