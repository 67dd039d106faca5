using System.Collections;
using System.Collections.Generic;
using System;

public static class CollectionUtils{

	/// <summary>
	/// helper function which takes care of evaluating if a provided collection is initialized and has entries
	/// </summary>
	/// <returns>true if the provided collection is either null or has zero elements</returns>
	/// <param name='collection'>the given collection</param>
	public static bool IsNullOrEmpty<T> (this ICollection<T> collection)
	{
		return (collection == null || collection.Count == 0);
	}
	
	/// <summary>
	/// Counts the elements that match a given criteria.
	/// </summary>
	/// <returns>The amount of elements that match the given criteria</returns>
	/// <param name="collection">The given list</param>
	/// <param name="condition">Matching criteria</param>
	public static int Count <T> (this IEnumerable<T> collection, Predicate<T> condition)
	{
		int count = 0;
		
		if (collection != null) {
			foreach (T element in collection) {
				if (condition (element)) {
					++count;
				}
			}
		}
		
		return count;
	}
	
	/// <summary>
	/// Counts the elements that match a given criteria.
	/// </summary>
	/// <returns>The amount of elements that match the given criteria</returns>
	/// <param name="list">The given list</param>
	/// <param name="condition">Matching criteria</param>
	public static int Count <T> (this IList<T> list, Predicate<T> condition)
	{
		int count = 0;
		
		if (list != null) {
			for (int i = list.Count - 1; i >= 0; --i) {
				if (condition (list [i])) {
					++count;
				}
			}
		}
		
		return count;
	}

	/// <summary>
	/// adds all equal elements of the two given collections to the first (the target collection may contain other elements as well but no dublicates)
	/// </summary>
	/// <param name="target">Target.</param>
	/// <param name="c1">C1.</param>
	/// <param name="c2">C2.</param>
	public static void AddIntersectionOf <T> (this ICollection<T> target, ICollection<T> c1, ICollection<T> c2)
	{
		foreach (var t in c1) {
			if (c2.Contains (t)) {
				target.Add (t);
			}
		}
	}

	/// <summary>
	/// determines if the two lists contain equal elements
	/// </summary>
	/// <param name="c1">C1.</param>
	/// <param name="c2">C2.</param>
	public static bool Intersects <T> (this ICollection<T> c1, ICollection<T> c2)
	{
		foreach (var t in c1) {
			if (c2.Contains (t)) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// extension to return the first element of an IEnumerable collection
	/// </summary>
	/// <returns>The first element.</returns>
	/// <param name="c">C.</param>
	/// <typeparam name="T">The 1st type parameter.</typeparam>
	public static T First <T> (this IEnumerable<T> c)
	{
		var e = c.GetEnumerator ();
		if (e.MoveNext ())
			return e.Current;
		else
			throw new IndexOutOfRangeException ("the given collection is empty");
	}

	/// <summary>
	/// Returns whether the value was added, so callers can tell a new entry from an existing one.
	/// </summary>
	public static bool AddIfNotContained <T> (this ICollection<T> c, T value)
	{
		if (!c.Contains (value)) {
			c.Add (value);
return true;
		}
return false;
	}
	


	/// <summary>
	/// generates an array from a collection
	/// </summary>
	/// <returns>The array.</returns>
	/// <param name="c">C.</param>
	/// <typeparam name="T">The 1st type parameter.</typeparam>
	public static T[] ToArray <T> (this IEnumerable<T> c)
	{
		if (c is T[])
			return (c as T[]);
		if (c is ICollection<T>) {
			// Sized from Count before enumerating. A collection whose Count disagrees with its
			// enumeration overflows or leaves default slots.
			T[] arrr = new T[(c as ICollection<T>).Count];
			int i = 0;
			foreach (T t in c) {
				arrr [i] = t;
i++;
			}
			return arrr;
		} else {
			List<T> l = new List<T> ();
			foreach (T t in c) {
				l.Add (t);
			}
			return l.ToArray ();
		}
	}
	
	// ----------------------------------------------------------------------------------------------------
	// enumerators	
	public static IEnumerator<T> GetEmptyEnumerator<T>()
	{
		yield break;
	}
	
	
	// ----------------------------------------------------------------------------------------------------
	
	#region value equality comparisons
	
	/// <summary>
	/// Checks a content by value equality of two lists.
	/// </summary>
	/// <returns>Value equality of two instances</returns>
	/// <param name="l1">First list</param>
	/// <param name="l2">Second list</param>
	public static bool ContentEquals <T> (this IList<T> l1, IList<T> l2)
	{
		if (l1 == null)
		{
			return l2 == null;
		}
		
		int size = l1.Count;
		
		if (l2 == null || l2.Count != size)
		{
			return false;
		}
		
		EqualityComparer<T> comparer = EqualityComparer<T>.Default;
		
		for (int i = size - 1; i >= 0; --i)
		{
			if (!comparer.Equals (l1 [i], l2 [i]))
			{
				 return false;
			}
		}
		
		return true;
	}
	
	/// <summary>
	/// Checks a content by value equality of two collections.
	/// </summary>
	/// <returns>Value equality of two instances</returns>
	/// <param name="c1">First collection</param>
	/// <param name="c2">Second collection</param>
	public static bool ContentEquals <T> (this ICollection<T> c1, ICollection<T> c2)
	{
		if (c1 == null)
		{
			return c2 == null;
		}
		
		int size = c1.Count;
		
		if (c2 == null || c2.Count != size)
		{
			return false;
		}
		
		// Counts have already been checked, so element-by-element enumeration decides the result.
		// Order matters even for unordered collections.
		return ContentEquals ((IEnumerable<T>)c1, (IEnumerable<T>)c2);
	}
	
	/// <summary>
	/// Checks a content by value equality of two enumerables (may be inefficient).
	/// </summary>
	/// <returns>Value equality of two instances</returns>
	/// <param name="c1">First enumerable</param>
	/// <param name="c2">Second enumerable</param>
	public static bool ContentEquals <T> (this IEnumerable<T> c1, IEnumerable<T> c2)
	{
		if (c1 == null)
		{
			// In this overload, null and empty sequences count as equal. The array and list
			// overloads treat them as unequal.
			return c2 == null || !c2.GetEnumerator ().MoveNext ();
		}
		
		if (c2 == null)
		{
			return !c1.GetEnumerator ().MoveNext ();
		}
		
		EqualityComparer<T> comparer = EqualityComparer<T>.Default;
		
		IEnumerator<T> e1 = c1.GetEnumerator ();
		IEnumerator<T> e2 = c2.GetEnumerator ();
		
		while (e1.MoveNext ())
		{
			if (!e2.MoveNext ())
			{
				return false;
			}
				
			if (!comparer.Equals (e1.Current, e2.Current))
			{
				return false;
			}
		}
		
		// After c1 is exhausted, c2 must be exhausted too, or it was longer.
		return !e2.MoveNext ();
	}
	
	#endregion
	
	/// <summary>
	/// A null collection throws. A null start, separator or end counts as empty, because string
	/// concatenation treats null as "".
	/// </summary>
	public static string ToString (this IEnumerable c, string start, string separator, string end)
	{
		string result = start;
		
		IEnumerator e = c.GetEnumerator ();
		
		if (e.MoveNext ())
		{
			result += e.Current;
		}
		
		while (e.MoveNext ())
		{
     		result += separator;
			result += e.Current;
		}
		
		result += end;
		
		return result;
	}
}
