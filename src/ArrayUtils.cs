using System;
using System.Collections.Generic;

public static class ArrayUtils {

	/// <summary>
	/// helper function which takes care of evaluating if a provided array is initialized and has entries
	/// </summary>
	/// <returns>true if the provided array is either null or has a length of zero</returns>
	/// <param name='array'>the given array</param>
	public static bool IsNullOrEmpty<T>(T[] array){
		// Returns true for null, so callers can skip a separate null check.
		return (array == null || array.Length == 0);
	}


	/// <summary>
	/// helper function which determines if an array contains the indicated element or not
	/// </summary>
	/// <returns>true if the element is in the array, false otherwise</returns>
	/// <param name="array">Array.</param>
	/// <param name="item">Item.</param>
	public static bool Contains<T> (this T[] array, T item)
	{
		// Array.IndexOf compares with the element type's default equality, so null items can be
		// looked up.
		return Array.IndexOf (array, item) >= 0;
	}

	/// <summary>
	/// A null begin, separator or end counts as empty, but a null array throws. Each element is
	/// converted with string concatenation, so a null element adds nothing.
	/// </summary>
	public static string ToString <T> (this T[] array, string begin, string separator, string end)
	{
		var result = begin ?? string.Empty;
		separator = separator ?? string.Empty;
		var size = array.Length;

		if (size > 0)
		{
			result += array[0];
			for (var i = 1; i < size; i++)
			{
				result += separator + array[i];
			}
		}

		if (end != null)
		{
			result += end;
		}

		return result;
	}

	/// <summary>
	/// Counts the elements that match a given criteria.
	/// </summary>
	/// <returns>The amount of elements that match the given criteria</returns>
	/// <param name="array">The given array</param>
	/// <param name="condition">Matching criteria</param>
	public static int Count <T> (this T[] array, Predicate <T> condition)
	{
		int count = 0;
		if (array != null)
		{
			for (var i = array.Length - 1; i >= 0; --i)
			{
				if (condition (array[i]))
				{
					++count;
				}
			}
		}
		return count;
	}

	/// <summary>
	/// Checks a content by value equality of two arrays.
	/// </summary>
	/// <returns>Value equality of two instances</returns>
	/// <param name="a1">First array</param>
	/// <param name="a2">Second array</param>
	public static bool ContentEquals <T> (T[] a1, T[] a2)
	{
		// Two null arrays count as equal. A null array never equals an empty one.
		if (a1 == null)
		{
			return a2 == null;
		}

		var size = a1.Length;

		if (a2 == null || a2.Length != size)
		{
			return false;
		}

		var comparer = EqualityComparer <T>.Default;

		for (var i = size - 1; i >= 0; --i)
		{
			if (!comparer.Equals (a1[i], a2[i]))
			{
				 return false;
			}
		}

		return true;
	}
}
