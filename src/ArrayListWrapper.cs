/*
 * Presents an existing array as a list without copying it. The non-generic struct wraps any Array
 * as both IList and IList<object>, and ArrayListWrapper<T> wraps a T[] as IList<T>. Reads, search,
 * sort and copy go straight to the wrapped array, and the indexer setter writes through to it.
 * Add, Insert, Remove, RemoveAt and Clear throw InvalidOperationException, so the length never
 * changes. Both are structs holding only an array reference, so every copy of a wrapper works on
 * the same array.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A wrapper class between IList and Array.
/// </summary>
public struct ArrayListWrapper : IList, IList<object>
{
	/// <summary>
	/// The data.
	/// </summary>
	public Array array;
	

	/// <summary>
	/// Keeps the caller's reference rather than a copy, so writes through the indexer or Sort are
	/// visible in the caller's array; with a null array, Count and the other members that touch it
	/// throw NullReferenceException.
	/// </summary>
	public ArrayListWrapper( Array array )
	{
		this.array = array;
	}


	public bool IsFixedSize
	{
		get
		{
			return true;
		}
	}


	public bool IsReadOnly
	{
		get
		{
			return true;
		}
	}


	public bool IsSynchronized
	{
		get
		{
			return false;
		}
	}


	public object SyncRoot
	{
		get
		{
			return null;
		}
	}


	public int Count
	{
		get
		{
			return array.Length;
		}
	}


	public object this[int i]
	{
		get
		{
			// Array.GetValue boxes value-type elements; a multidimensional array throws
			// ArgumentException here because only a single index is passed.
			return array.GetValue(i);
		}
		
		set
		{
			array.SetValue(value, i);
		}
	}


	System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
	{
		return array.GetEnumerator();
	}


	/// <summary>
	/// A lazy iterator that walks the non-generic enumerator and yields each element typed as
	/// object, so the array is read as iteration proceeds, not when GetEnumerator is called.
	/// </summary>
	public IEnumerator<object> GetEnumerator()
	{
		var it = array.GetEnumerator();

		while( it.MoveNext() )
		{
			yield return it.Current;
		}
	}


	public void Clear()
	{
		throw new InvalidOperationException();
	}


	public int Add( object item )
	{
		throw new InvalidOperationException();
	}


	void ICollection<object>.Add( object item )
	{
		throw new InvalidOperationException();
	}


	public void Insert( int index, object item )
	{
		throw new InvalidOperationException();
	}


	public bool Contains( object item )
	{
		// Array.IndexOf compares with Equals and returns -1 when the item is absent, so any
		// non-negative index means found.
		return Array.IndexOf( array, item ) >= 0;
	}
	
	
	public int IndexOf( object item )
	{
		return Array.IndexOf( array, item );
	}


	void IList.Remove( object item )
	{
		throw new InvalidOperationException();
	}


	public bool Remove( object item )
	{
		throw new InvalidOperationException();
	}


	public void RemoveAt( int index )
	{
		throw new InvalidOperationException();
	}


	public object[] ToArray()
	{
		// Passing null forces the overload below to allocate a fresh object[] of exactly Count
		// elements.
		return ToArray(null);
	}


	public object[] ToArray( object[] array )
	{
		// A caller buffer is reused only when it is large enough: with Count 3, a buffer of length
		// 5 gets slots 0 to 2 overwritten and keeps 3 and 4, while a buffer of length 2 is
		// replaced by a new array of 3.
		if( array == null || array.Length < Count )
			array = new object[Count];

		CopyTo(array, 0);

		return array;
	}


	public void Sort( IComparer comparer )
	{
		// Sorts the wrapped array in place; a null comparer falls back to each element's
		// IComparable implementation.
		Array.Sort( array, comparer );
	}

	
	public void CopyTo( object[] array, int arrayIndex )
	{
		CopyTo( (Array)array, arrayIndex );
	}


	public void CopyTo( Array array, int arrayIndex )
	{
		int i = 0;
		int n = this.array.Length;
		
		while(i < n)
		{
			// Copies one element at a time through SetValue, so the target needs room up to
			// arrayIndex + Count - 1 and must accept each value's type, otherwise SetValue throws
			// partway through.
			array.SetValue( this.array.GetValue(i), arrayIndex + i );
			i++;
		}
	}
}



/// <summary>
/// The typed counterpart: elements are read and written as T without boxing, and Sort takes a
/// Comparison&lt;T&gt; instead of an IComparer.
/// </summary>
public struct ArrayListWrapper<T> : IList<T>
{
	public T[] array;

	public ArrayListWrapper( T[] array )
	{
		this.array = array;
	}


	public bool IsReadOnly
	{
		get
		{
			return true;
		}
	}


	public T this[ int index ]
	{
		get{ return array[index]; }

		set{ array[index] = value; }
	}


	System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
	{
		return array.GetEnumerator();
	}


	public IEnumerator<T> GetEnumerator()
	{
		return ((IEnumerable<T>) array).GetEnumerator();
	}


	public void Clear()
	{
		throw new InvalidOperationException();
	}


	public void Add( T item )
	{
		throw new InvalidOperationException();
	}


	public void Insert( int index, T item )
	{
		throw new InvalidOperationException();
	}


	public bool Contains( T item )
	{
		return Array.IndexOf<T>( array, item ) >= 0;
	}
	
	
	public int IndexOf( T item )
	{
		return Array.IndexOf<T>( array, item );
	}


	public bool Remove( T item )
	{
		throw new InvalidOperationException();
	}


	public void RemoveAt( int index )
	{
		throw new InvalidOperationException();
	}


	public T[] ToArray()
	{
		// Returns the wrapped array itself rather than a copy, so changing the result changes the
		// wrapper's contents.
		return array;
	}


	public T[] ToArray( T[] array )
	{
		if( array == null || array.Length < Count )
			array = new T[Count];

		CopyTo(array, 0);

		return array;
	}


	public void Sort( Comparison<T> comparer )
	{
		// Reorders the wrapped array in place using the given comparison delegate.
		Array.Sort<T>( array, comparer );
	}


	public int Count
	{
		get{ return array.Length; }
	}


	public void CopyTo( T[] array, int arrayIndex )
	{
		int i = 0;
		int n = this.array.Length;
		
		while(i < n)
		{
			array[arrayIndex + i] = this.array[i];
			i++;
		}
	}

}
