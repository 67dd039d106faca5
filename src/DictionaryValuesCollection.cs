/*
 * Exposes the values of a wrapped dictionary as a live collection. Count, Clear and copying go
 * directly to the dictionary, and Add throws. Value lookups scan every entry with the default
 * equality comparer.
 */
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A wrapper over a dictionary which provides a collection representation of its values
/// </summary>
public class DictionaryValuesCollection<K,V> : ICollection<V>{
	
	public IDictionary<K, V> source;
	
	public DictionaryValuesCollection (IDictionary<K, V> source)
	{
		this.source = source;
	}
	
	IEnumerator IEnumerable.GetEnumerator ()
	{
		return (this.GetEnumerator ());
	}

	public IEnumerator<V> GetEnumerator ()
	{
		foreach(var entry in source){
			yield return entry.Value;
		}
	}

	public int Count {
		get {
			return source.Count;
		}
	}

	public bool IsReadOnly {
		get {
			return source.IsReadOnly;
		}
	}

	public void Add (V value)
	{
		throw new NotSupportedException ();
	}

	public void Clear ()
	{
		source.Clear ();
	}

	/// <summary>
	/// This lookup is linear in the dictionary's size, unlike a key lookup.
	/// </summary>
	public bool Contains (V value)
	{
		var comparer = EqualityComparer <V>.Default;
		foreach(var entry in source)
		{
			if (comparer.Equals (entry.Value, value))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Only the first entry found with an equal value is removed. Returning right after the removal
	/// means the enumeration never advances over the changed dictionary.
	/// </summary>
	public bool Remove (V value)
	{
		var comparer = EqualityComparer <V>.Default;
		foreach(var entry in source)
		{
			if (comparer.Equals (entry.Value, value))
			{
				source.Remove (entry.Key);
				return true; 
			}
		}
		return false;
	}

	public void CopyTo (V[] array, int arrayIndex)
	{
		if (array == null) {
			throw new ArgumentNullException ("array");
		}
		if (arrayIndex < 0) {
			throw new ArgumentOutOfRangeException ("arrayIndex");
		}
		if (arrayIndex + source.Count > array.Length) {
			throw new ArgumentException ("destination array is too small");
		}

		int i = arrayIndex;
		foreach(var entry in source){
			array[i] = entry.Value;
			++i;
		}
	}
}
