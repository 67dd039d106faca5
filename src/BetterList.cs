using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

/// <summary>
/// Faster alternative to List<T>.
/// </summary>
public class BetterList<T> : IList<T>, ICollection<T>
{
	/// <summary>
	/// Direct access to the buffer. Note that you should not use its 'Length' parameter, but instead use BetterList.size.
	/// </summary>
	
	public T[] buffer;

	/// <summary>
	/// Direct access to the buffer's size. Note that it's only public for speed and efficiency. You shouldn't modify it.
	/// </summary>
	public int size = 0;

	public delegate int CompareFunc(T left, T right);

	public BetterList () {}

	public BetterList (int capacity) {
		buffer = new T[capacity];
	}

	/// <summary>
	/// Initializes a new instance of BetterList with a pre-generated array.
	/// </summary>
	public BetterList (T[] array) {
		if (array != null) {
			// The array is cloned, so later writes to the caller's array do not affect the list.
			this.buffer = (T[])array.Clone();
			this.size = array.Length;
		}
	}

	#region IList implementation
	
	/// <summary>
	/// The list is never read-only, so always return false
	/// </summary>
	public bool IsReadOnly {
		get {
			return false;
		}
	}

	/// <summary>
	/// Returns an iterator that goes through the entire list.
	/// </summary>
	IEnumerator IEnumerable.GetEnumerator() {
		return GetEnumerator();
	}

	
	/// <summary>
	/// Converts the list to the array.
	/// </summary>
	public T[] ToArray (T[] array) {
		if (array == null || array.Length != size)
			array = new T[size];
	
		CopyTo (array, 0);
	
		return array;
	}

	#endregion
	#region ICollection implementation

	/// <summary>
	/// Count 
	/// </summary>
	public int Count {
		get {
			return size;
		}
	}

	/// <summary>
	/// Returns an iterator that goes through the entire list.
	/// </summary>
	[DebuggerHidden]
	[DebuggerStepThrough]
	public IEnumerator<T> GetEnumerator () {
		if (buffer != null)
		{
			for (int i = 0; i < size; ++i)
			{
				yield return buffer[i];
			}
		}
	}

	/// <summary>
	/// Array-style access to the list.
	/// </summary>
	[DebuggerHidden]
	public T this[int i] {
		get {
			// Only the upper bound is checked against size. A negative index falls through to the
			// buffer and throws there.
			if (i < size)
				return buffer[i];

			throw new IndexOutOfRangeException();
		}
		set {
			// The setter checks against buffer length, not size, so it can write into unused
			// capacity without changing Count.
			buffer[i] = value;
		}
	}

	#endregion
	#region Tools

	/// <summary>
	/// Doubles the size of the buffer.
	/// </summary>
	void AllocateMore () { AllocateMore(32); }

	/// <summary>
	/// Doubles the size of the buffer.
	/// </summary>
	void AllocateMore(int minSize) {
		// Grows to at least minSize. Example: with 40 slots and minSize 100, the new buffer has
		// 100 slots.
		T[] newList = (buffer != null) ? new T[Mathf.Max(buffer.Length*2, minSize)] : new T[minSize];

		if (buffer != null && size > 0)
			buffer.CopyTo(newList, 0);
		buffer = newList;
	}

	/// <summary>
	/// Trim the unnecessary memory, resizing the buffer to be of 'Length' size.
	/// Call this function only if you are sure that the buffer won't need to resize anytime soon.
	/// </summary>
	void Trim () {
		if (size > 0) {
			if (size < buffer.Length) {
				T[] newList = new T[size];
				for (int i = 0; i < size; ++i) newList[i] = buffer[i];
				buffer = newList;
			}
		} else {
			buffer = null;
		}
	}

	/// <summary>
	/// Clear the array by resetting its size to zero. Note that the memory is not actually released.
	/// </summary>
	public void Clear () { size = 0; }

	/// <summary>
	/// Clear the array by overwriting the used entries with the given value and resetting its size to zero.
	/// </summary>
	public void Clear (T clearValue) {
		for (int i = size - 1; i >= 0; --i)
		{
			buffer[i] = clearValue;
		}
		size = 0;
	}

	/// <summary>
	/// Release the allocated buffer.
	/// </summary>

	public void Release () {
		size = 0;
		buffer = null;
	}

	/// <summary>
	/// Add the specified item to the end of the list.
	/// </summary>

	public void Add (T item) {
		if (buffer == null || size == buffer.Length) AllocateMore();
		buffer[size++] = item;
	}
	
	/// <summary>
	/// Add the specified items to the end of the list.
	/// </summary>
	public void AddAll (IList<T> items)
	{
		if (items == null)
		{
			return;
		}
		
		int itemsCount = items.Count;
		int newSize = size + itemsCount;
		
		// Allocates the whole combined size at once, so a large batch causes at most one
		// reallocation.
		if (buffer == null || newSize > buffer.Length)
		{
			AllocateMore (newSize);
		}
		
		for (int i = itemsCount - 1; i >= 0; --i)
		{
			buffer[size + i] = items [i];
		}
		
		size = newSize;
	}

	/// <summary>
	/// Inserts an item at the specified index, pushing the entries back.
	/// </summary>

	public void Insert (int index, T item) {
		if (buffer == null || size == buffer.Length) AllocateMore();
	
		if (index > -1 && index < size) {
			for (int i = size; i > index; --i)
			{
				buffer[i] = buffer[i - 1];
			}
			
			buffer[index] = item;
			++size;
		}
		else Add(item);
	}

	/// <summary>
	/// Returns 'true' if the specified item is within the list.
	/// </summary>
	public bool Contains (T item) {
		if (buffer == null)
		{
			return false;
		}
		for (int i = 0; i < size; ++ i) {
			// Uses the default equality comparer, so a stored null reference is compared safely.
			if (EqualityComparer<T>.Default.Equals(buffer[i], item)) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Return the index of the specified item.
	/// </summary>

	public int IndexOf (T item) {
		if (buffer == null)
		{
			return -1;
		}
		for (int i = 0; i < size; ++i) {
			if (EqualityComparer<T>.Default.Equals(buffer[i], item)) {
				return i;
			}
		}
		
		return -1;
	}

	/// <summary>
	/// Remove the specified item from the list. Note that RemoveAt() is faster and is advisable if you already know the index.
	/// </summary>

	public bool Remove (T item) {
		if (buffer != null) {
			EqualityComparer<T> comp = EqualityComparer<T>.Default;
			
			for (int i = 0; i < size; ++i) {
				if (comp.Equals(buffer[i], item)) {
					--size;
					buffer[i] = default(T);
					for (int b = i; b < size; ++b) buffer[b] = buffer[b + 1];
					buffer[size] = default(T);
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Remove an item at the specified index.
	/// </summary>

	public void RemoveAt (int index) {
		if (buffer != null && index > -1 && index < size) {
			--size;
			buffer[index] = default(T);
			for (int b = index; b < size; ++b) buffer[b] = buffer[b + 1];
			buffer[size] = default(T);
		}
	}

	/// <summary>
	/// Remove an item from the end.
	/// </summary>

	public T Pop () {
		if (buffer != null && size != 0) {
			T val = buffer[--size];
			buffer[size] = default(T);
			return val;
		}
		return default(T);
	}

	/// <summary>
	/// Mimic List's ToArray() functionality, except that in this case the list is resized to match the current size.
	/// </summary>

	public T[] ToArray () {
		T[] list = new T[size];
		for (int i = size - 1; i >= 0; --i)
			list[i] = buffer[i];
		return list;
	}

	public void CopyTo (T[] array, int arrayIndex)
	{
		for (int i = size - 1; i >= 0; --i)
		{
			array [arrayIndex + i] = buffer [i];
		}
	}

	[DebuggerHidden]
	[DebuggerStepThrough]
	public void Sort (CompareFunc comparer) {
		// This is a bubble sort, so it is stable but can take quadratic time. The start index
		// skips the prefix already found to be in order before the first swap.
		int start = 0;
		int max = size - 1;
		bool changed = true;

		while (changed) {
			changed = false;
			for (int i = start; i < max; ++i) {
				if (comparer(buffer[i], buffer[i + 1]) > 0) {
					T temp = buffer[i];
					buffer[i] = buffer[i + 1];
					buffer[i + 1] = temp;
					changed = true;
				} else if (!changed) {
					start = (i == 0) ? 0 : i - 1;
				}
			}
		}
	}
	#endregion
}
