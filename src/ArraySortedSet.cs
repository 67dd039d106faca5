using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

/// <summary>
/// Set implemented by a continuous buffer in memory, optimized for:
/// - cache usage
/// - frequent builds and search
/// - frequent iteration over the elements in the set
/// Effects / restrictions:
/// - add / remove operations need to move the elements after the index of the
///   operations
/// Useful for collections which are mostly written on startup and then just
/// read without modification.
/// </summary>
public class ArraySortedSet<T> : ICollection<T>
{
#region Properties

	public IComparer<T> Comparator {
		get {
			return comparator;
		}
	}

	public bool IsReadOnly {
		get {
			return false;
		}
	}

	public int Count {
		get {
			return size;
		}
	}

	IEnumerator IEnumerable.GetEnumerator () {
		return GetEnumerator ();
	}

#endregion
#region Public methods
	
	/// <summary>
	/// Reuses the given array only when it is large enough; otherwise a new array of exactly Count
	/// elements is returned, so callers must use the return value.
	/// </summary>
	public T[] ToArray (T[] array)
	{
		if (array == null || array.Length < size) {
			array = new T[size];
		}
		
		CopyTo (array, 0);
		
		return array;
	}


#endregion
#region Constructors

	/// <summary>
	/// Creates a set with no buffer ready to be filled.
	/// </summary>
	/// <param name="comparator">comparator to be used by the sorted set</param>
	public ArraySortedSet (IComparer<T> comparator) : this(0, comparator)
	{
	}
	
	public ArraySortedSet (Comparison <T> comparison)
		: this (new DelegateComparer <T> (comparison))
	{
	}

	/// <summary>
	/// Creates a set with a preset buffer ready to be filled.
	/// </summary>
	/// <param name="capacity">initial capacity of the buffer</param>
	/// <param name="comparator">comparator to be used by the sorted set</param>
	public ArraySortedSet (
		int capacity,
		IComparer<T> comparator)
	{
		this.comparator = comparator;
		
		// A zero or negative capacity leaves the buffer null; the first insertion allocates it.
		buffer = capacity > 0 ? new T[capacity] : null;
		size = 0;
	}
	
	public ArraySortedSet (int capacity, Comparison <T> comparison)
		: this (capacity, new DelegateComparer <T> (comparison))
	{
	}

	/// <summary>
	/// Initializes a new instance containing the same elements as the other with shared comparator.
	/// </summary>
	/// <param name="other">initialization set</param>
	public ArraySortedSet (
		ArraySortedSet<T> other)
	{
		comparator = other.comparator;
		size = other.size;
		// The copy is sized to Count, not to the other set's capacity, so it starts with no spare
		// room.
		buffer = new T[size];
		
		T[] others = other.buffer;
		T[] current = buffer;
		for (int i = 0; i < size; ++i) {
			current [i] = others [i];
		}
	}

	/// <summary>
	/// Initializes a new instance containing the given elements that are sorted with the provided comparator.
	/// The elements will be copied from any collection.
	/// </summary>
	/// <param name="elements">elements to add to the set</param>
	/// <param name="comparator">comparator to be used by the sorted set</param>
	public ArraySortedSet (
		IEnumerable <T> elements,
		IComparer<T> comparator)
	{
		this.comparator = comparator;

		// Collections and arrays are copied in bulk and sorted once. Duplicates are not removed on
		// this path, so equal elements can coexist. Other enumerables go through Add, which drops
		// duplicates.
		if (elements is ICollection<T>) {
			buffer = ((ICollection<T>)elements).ToArray ();
			size = buffer.Length;
			Sort ();
		} else if (elements is T[]) {
			buffer = (T[])((T[])elements).Clone ();
			size = buffer.Length;
			Sort ();
		} else {
			foreach (T e in elements) {
				Add (e);
			}
		}
	}
	
	public ArraySortedSet (IEnumerable <T> elements, Comparison <T> comparison)
		: this (elements, new DelegateComparer <T> (comparison))
	{
	}

#endregion
#region Recreation and trimming of buffers

	/// <summary>
	/// Allocates space for additional elements
	/// </summary>
	private void AllocateMore () {
		// Capacity doubles with a floor of 32, so a 10-slot buffer grows to 32 and a 64-slot
		// buffer to 128.
		T[] newList = (buffer != null) ? new T[Mathf.Max (buffer.Length << 1, 32)] : new T[32];
		
		if (buffer != null && size > 0) {
			buffer.CopyTo (newList, 0);
		}
		
		buffer = newList;
	}

	/// <summary>
	/// Trims the buffer to have size as capacity to avoid wasting memory.
	/// </summary>
	public void TrimExcess ()
	{
		if (size > 0) {
			if (size < buffer.Length) {
				T[] newList = new T[size];
				
				for (int i = 0; i < size; ++i) {
					newList [i] = buffer [i];
				}
				
				buffer = newList;
			}
		} else {
			buffer = null;
		}
	}

#endregion
#region Search of elements

	public int IndexOf (T item)
	{
		int index = GetFirstGreaterOrEqualElementIndex (item);
		// A non-negative index is only a lower bound, so an exact match still has to be confirmed
		// with the comparator.
		return (index >= 0 && comparator.Compare (item, buffer [index]) == 0) ? index : -1;
	}

	/// <summary>
	/// Searches for the first element which is greater or equal than the provided
	/// item.
	/// </summary>
	public int GetFirstGreaterOrEqualElementIndex_old (T item)
	{
		// This chunked linear scan returns the same index as the binary search, but it costs up to
		// size/128 + 128 comparisons.
		if (size == 0 || comparator.Compare (item, buffer [size - 1]) > 0)
			return -1;
		
		int end = CHUNK_SIZE;
		int start;
		
		// lets jump by chunks
		while (end < size && comparator.Compare (item, buffer [end]) > 0) {
			end += CHUNK_SIZE;
		}
		
		start = end - CHUNK_SIZE;
		
		// search the hunk
		if (end > size) {
			end = size;
		}
		
		for (int index = start; index < end; ++index) {
			// this check will ensure that in the worst case we will do end - start iterations.
			if (comparator.Compare (item, buffer [index]) <= 0)
				return index;
		}
		
		return end;
	}
	
	/// <summary>
	/// Searches for the first element which is greater or equal than the provided
	/// item.
	/// </summary>
	public int GetFirstGreaterOrEqualElementIndex (T item)
	{
		if (size == 0)
			return -1;
		
		int right = size - 1;
		int left;
		
		int comparison = comparator.Compare (item, buffer [right]);

		// An item greater than the last element has no greater-or-equal slot, so -1 means "append
		// at the end". An item equal to the last element returns the last index.
		if (comparison >= 0) {
			return (comparison > 0) ? -1 : right;
		}

		if (right == 0 || comparator.Compare (item, buffer [0]) <= 0) {
			return 0;
		}
		
		left = 0;
		
		// The loop keeps buffer[left] < item < buffer[right], so when the bounds are adjacent,
		// right is the first greater element. Example: with [1,3,5,7] and item 4, the result is
		// index 2.
		while (right > left + 1) {
			// there are at least three total options across [left - right]
			// is there anything in the middle
			
			int mid = (left + right) >> 1;
			
			comparison = comparator.Compare (item, buffer [mid]);
			
			if (comparison > 0) {
				left = mid;
			} else if (comparison < 0 ) {
				right = mid;
			} else {
				return mid;
			}
		}
			
		return right;
	}
	
	public bool Find (T equalValue, out T storedValue)
	{
		int index = IndexOf (equalValue);
		
		if (index >= 0) {
			storedValue = buffer [index];
			
			return true;
		}
		
		storedValue = default (T);
		
		return false;
	}
	
	[DebuggerHidden]
	public T this [int i]
	{
		get {
			return buffer [i];
		}
	}

	[DebuggerHidden]
	[DebuggerStepThrough]
	public IEnumerator<T> GetEnumerator ()
    {
		if (buffer != null) {
			for (int i = 0; i < size; ++i) {
				yield return buffer [i];
			}
		}
    }

#endregion
#region add and remove

	/// <summary>
	/// Clears this set without releasing the buffer.
	/// </summary>
	public void Clear()
	{
		// Cleared slots keep their old references until they are overwritten or Release is called.
		size = 0;
	}
	
	/// <summary>
	/// Clears this set and releases the buffer.
	/// </summary>
	public void Release()
	{
		Clear();
		buffer = null;
	}

	/// <summary>
	/// Appends the item. The position of the element in the buffer is determined by its position after adding it.
	/// The buffer needs to be sorted afterwards based on the sorting criteria.
	/// </summary>
	/// <param name="item">Item to be appended</param>
	private void Append (T item) {
		// Only grows the buffer. Ordering is left to a later Sort call.
		if (buffer == null || size == buffer.Length) {
			AllocateMore ();
		}
		
		buffer [size] = item;
		++size;
	}

	/// <summary>
	/// Inserts the item at the provided index.
	/// </summary>
	/// <param name="index">index to add the item to</param>
	/// <param name="item">Item to be added</param>
	private void Insert (int index, T item)
	{
		if (buffer == null || size == buffer.Length) {
			AllocateMore ();
		}
		
		// An index of -1 (or size) means "past the end", so the item is written after the last
		// element without any shifting.
		if (index > -1 && index < size) {
			for (int i = size; i > index; --i) {
				buffer[i] = buffer[i - 1];
			}

			buffer [index] = item;
		} else {
			buffer [size] = item;
		}

		++size;
	}

	void ICollection<T>.Add (T item)
	{
		Add (item);
	}

	/// <summary>
	/// Adds the item to the set.
	/// </summary>
	/// <param name="item">Item.</param>
	/// <returns><c>true</c>, if the item was added, <c>false</c> if it already existed in the set.</returns>
	public bool Add (T item)
	{
		int index = GetFirstGreaterOrEqualElementIndex (item);
		
		// A negative index from the search means the item is greater than everything stored, so it
		// is inserted at the end.
		if (index < 0 || comparator.Compare (item, buffer [index]) != 0) {
			Insert (index, item);
			
			return true;
		}
		
		return false;
	}

	/// <summary>
	/// Adds or replaces the item to the set. If the item already existed in a set, it replaces the element with the
	/// provided one. Useful for structures which match by equality but are different to place whatever is the last one.
	/// </summary>
	/// <param name="item">Item.</param>
	/// <returns><c>true</c>, if or replace was added, <c>false</c> it replace with existing one.</returns>
	public bool AddOrReplace (T item)
	{
		int index = GetFirstGreaterOrEqualElementIndex (item);
		
		if (index < 0 || comparator.Compare (item, buffer [index]) != 0) {
			Insert (index, item);
			
			return true;
		}
		
		// Keeps the position, because the comparator already reported the new item as equal to the
		// stored one.
		buffer [index] = item;
		
		return false;
	}

	public void AddAll (IEnumerable <T> items)
	{
		if (buffer == null) {
			AllocateMore ();
		}
		
		// Bulk-appends and then sorts once, which is cheaper than one insertion per item.
		foreach (T t in items) {
			Append (t);
		}
		
		Sort ();
		// Needs the buffer sorted first, because it only compares neighbouring elements.
		RemoveDoubles ();
	}

	public bool Contains (T item)
	{
		return IndexOf (item) >= 0;
	}

	public bool Remove (T item)
	{
		int index = IndexOf (item);
		
		if (index >= 0) {
			RemoveAt (index);
			
			return true;
		}
		
		return false;
	}

	public void RemoveAt (int index)
	{
		if (buffer != null && index >= 0 && index < size) {
			--size;
			// The vacated tail slot is cleared so the buffer holds no stale reference to a removed
			// element.
			buffer [index] = default (T);
			
			for (int i = index; i < size; ++i) {
				buffer [i] = buffer [i + 1];
			}

			buffer [size] = default (T);
		}
	}

	/// <summary>
	/// Removes all entries that match a provided criteria
	/// </summary>
	/// <returns>removed count</returns>
	/// <param name="match">Matching criteria.</param>
	public int RemoveWhere (Predicate<T> match)
	{
		int removeCount = 0;

		// Walks backwards so each removal shifts only elements that have already been tested.
		for (int i = size - 1; i >= 0; --i) {
			if (match (buffer [i])) {
				RemoveAt (i);
				++removeCount;
			}
		}

		return removeCount;
	}

#endregion
#region Serialization to standard collection type T[]

	public T[] ToArray () {
		T[] list = new T[size];
		
		for (int i = size - 1; i >= 0; --i) {
			list [i] = buffer [i];
		}
		
		return list;
	}

	public void CopyTo (T[] array, int arrayIndex)
	{
		for (int i = size - 1; i >= 0; --i) {
			array [arrayIndex + i] = buffer [i];
		}
	}

#endregion
#region Private utility functions

	[DebuggerHidden]
	[DebuggerStepThrough]
	private void Sort ()
	{
		Array.Sort (buffer, 0, size, comparator);
	}

	/// <summary>
	/// Removes items which are counted twice in a sorted array (meaning only one is left)
	/// </summary>
	private void RemoveDoubles ()
	{
		if (size == 0)
		{
			return;
		}

		// Iterates from the end so removing i leaves indices below i unchanged. Only the earlier
		// element of each equal pair is kept.
		for (int i = size - 1; i > 0; i--)
		{
			if (comparator.Compare (buffer [i - 1], buffer [i]) == 0)
			{
				RemoveAt (i);
			}
		}
	}

#endregion

#region Private member variables

	private const int CHUNK_SIZE = 128;
	
	/// <summary>
	/// Amount of elements in the array. Can be below the length of the list
	/// </summary>
	private int size;
	
	/// <summary>
	/// Buffer where the items are contained
	/// </summary>
	private T[] buffer;

	private IComparer<T> comparator;
	
#endregion
}
