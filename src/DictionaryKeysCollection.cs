/*
 * Exposes the keys of a wrapped dictionary as a live collection. Count, Contains, Remove and Clear
 * go straight to the dictionary, so changes show through both ways. Add throws, because a key
 * cannot be added without a value.
 */
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A wrapper over a dictionary which provides a collection representation of its keys
/// </summary>
public class DictionaryKeysCollection<K,V> : ICollection<K>{
	
	public IDictionary<K, V> source;
	
	public DictionaryKeysCollection (IDictionary<K, V> source)
	{
		this.source = source;
	}
	
	IEnumerator IEnumerable.GetEnumerator ()
	{
		return (this.GetEnumerator ());
	}

	public IEnumerator<K> GetEnumerator ()
	{
		foreach(var entry in source){
			yield return entry.Key;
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

	public void Add (K value)
	{
		throw new NotSupportedException ();
	}

	public void Clear ()
	{
		source.Clear ();
	}

	public bool Contains (K key)
	{
		return source.ContainsKey (key);
	}

	public bool Remove (K key)
	{
		return source.Remove (key);
	}

	/// <summary>
	/// All checks run before anything is written, so a target that is too small is rejected without
	/// being partly filled.
	/// </summary>
	public void CopyTo (K[] array, int arrayIndex)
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
			array[i] = entry.Key;
			++i;
		}
	}
}
