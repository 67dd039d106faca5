/*
 * Keeps unique items in comparer order by storing them as keys of a SortedDictionary with null
 * values. Enumeration and CopyTo read the key collection, so items come out sorted. Uniqueness is
 * decided by the comparer: two items comparing as 0 count as duplicates.
 */
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Mixed implementation of SortedSet (sorted collection without key) and ISet (collection without duplicates).
/// Relies on SortedDictionary internally.
/// </summary>
public class TreeSortedSet<T> : ICollection<T>
{
	SortedDictionary<T, object> map;

	public TreeSortedSet(IComparer<T> comparer)
	{
		map = new SortedDictionary<T, object>(comparer);
	}

	public TreeSortedSet(Comparison<T> comparison)
	{
		// The Comparison delegate is wrapped in DelegateComparer to serve as the dictionary's
		// comparer.
		map = new SortedDictionary<T, object>(new DelegateComparer<T>(comparison));
	}

	System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}

	public IEnumerator<T> GetEnumerator()
	{
		return (IEnumerator<T>)map.Keys.GetEnumerator();
	}

	public IComparer<T> Comparer {get { return map.Comparer; }}

	public int Count { get { return map.Count; } }

	public bool IsReadOnly {get { return false; } }

	void ICollection<T>.Add(T item)
	{
		// The duplicate result of Add is dropped here, because ICollection.Add returns nothing.
		Add(item);
	}

	public bool Add(T item)
	{
		// Checked first because SortedDictionary.Add throws on an existing key; a duplicate
		// returns false instead.
		if (map.ContainsKey(item))
			return false;

		map.Add(item, null);
		return true;
	}

	public void Clear()
	{
		map.Clear();
	}

	public bool Contains(T item)
	{
		return map.ContainsKey(item);
	}

	public void CopyTo(T[] array, int arrayIndex)
	{
		map.Keys.CopyTo(array, arrayIndex);
	}

	public bool Remove(T item)
	{
		// Returns false when no stored key compares equal to the item.
		return map.Remove(item);
	}

}
