/*
 * Implements a dictionary keyed by VertexData on top of an ArraySortedSet of key/value pairs
 * ordered only by the key's id field. Every lookup builds a probe pair holding the key and
 * default(T), which the comparer matches by id alone, so two VertexData objects with the same id
 * count as one key.
 */
using System;
using System.Collections.Generic;

public class VertexDataMap<T> : IDictionary<VertexData, T> {

	private class IdComparator : IComparer<KeyValuePair<VertexData, T>> {
		public int Compare(KeyValuePair<VertexData, T> v1, KeyValuePair<VertexData, T> v2) {
			// The value plays no part in ordering or equality, so the set holds at most one entry
			// per id.
			return v1.Key.id.CompareTo(v2.Key.id);
		}
	};

	private ArraySortedSet<KeyValuePair<VertexData, T>> entries;

	public VertexDataMap() {
		entries = new ArraySortedSet<KeyValuePair<VertexData, T>>(new IdComparator());
	}

	public VertexDataMap(IDictionary<VertexData, T> dictionary) {
		entries = new ArraySortedSet<KeyValuePair<VertexData, T>>(dictionary, new IdComparator());
	}

	public VertexDataMap(int capacity) {
		entries = new ArraySortedSet<KeyValuePair<VertexData, T>>(capacity, new IdComparator());
	}

	/* IEnumerable, IEnumerable<T> implementation */

	System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
		return entries.GetEnumerator();
	}

	public IEnumerator<KeyValuePair<VertexData, T>> GetEnumerator() {
		return entries.GetEnumerator();
	}


	/* ICollection, ICollection<T> implementation */

	public int Count {
		get {
			return entries.Count;
		}
	}

	public bool IsReadOnly {
		get {
			return entries.IsReadOnly;
		}
	}

	/* IDictionary, IDictionary<T> implementation.
	 * Operation costs are inherited from ArraySortedSet
	 */

	public T this[VertexData key] {
		get {
			KeyValuePair<VertexData, T> entry;
			// A missing id throws KeyNotFoundException naming the key rather than returning a
			// default.
			if (entries.Find(new KeyValuePair<VertexData, T>(key, default(T)), out entry)) {
				return entry.Value;
			} else {
				if (key != null) {
					throw new KeyNotFoundException(key.ToString());
				} else {
					throw new ArgumentNullException("key");
				}
			}
		}
		set {
			// Unlike Add, the setter overwrites an entry whose id is already present.
			entries.AddOrReplace(new KeyValuePair<VertexData, T>(key, value));
		}
	}

	public ICollection<VertexData> Keys {
		get {
			// Each call builds a new collection over this map.
			return new DictionaryKeysCollection<VertexData, T>(this);
		}
	}

	public ICollection<T> Values {
		get {
			return new DictionaryValuesCollection<VertexData, T>(this);
		}
	}

	public void Add(KeyValuePair<VertexData, T> entry) {
		// Add reports a duplicate id by returning false, turned here into ArgumentException as
		// IDictionary expects.
		if (!entries.Add(entry)) {
			throw new System.ArgumentException("key " + entry.Key + " is already used");
		}
	}

	public void Add(VertexData key, T value) {
		Add(new KeyValuePair<VertexData, T>(key, value));
	}

	public void Clear() {
		entries.Clear();
	}

	public bool Contains(KeyValuePair<VertexData, T> entry) {
		KeyValuePair<VertexData, T> mapEntry;
		// Matches both the id and the stored value, using the default equality comparer of T.
		return entries.Find(entry, out mapEntry) && EqualityComparer<T>.Default.Equals(mapEntry.Value, entry.Value);
	}

	public bool ContainsKey(VertexData key) {
		return entries.IndexOf(new KeyValuePair<VertexData, T>(key, default(T))) >= 0;
	}

	public void CopyTo(KeyValuePair<VertexData, T>[] array, int arrayIndex) {
		entries.CopyTo(array, arrayIndex);
	}

	public bool Remove(KeyValuePair<VertexData, T> entry) {
		// Removes the pair only when the stored value equals the given one; a matching id with
		// another value returns false.
		return Contains(entry) && entries.Remove(entry);
	}

	public bool Remove(VertexData key) {
		return entries.Remove(new KeyValuePair<VertexData, T>(key, default(T)));
	}

	public bool TryGetValue(VertexData key, out T value) {
		KeyValuePair<VertexData, T> entry;
		if (entries.Find(new KeyValuePair<VertexData, T>(key, default(T)), out entry)) {
			value = entry.Value;
			return true;
		} else {
			value = default(T);
			return false;
		}
	}

	public void TrimExcess() {
		entries.TrimExcess();
	}
}
