/*
 * Exposes a T[] through IList<T> for reading only. The indexer getter, Count, search, enumeration
 * and CopyTo read the wrapped array, while the indexer setter, Add, Insert, Remove, RemoveAt and
 * Clear throw InvalidOperationException. The public array field can still be reassigned or edited
 * directly, and changes made that way are seen through the list.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A wrapper class between IList and Array.
/// </summary>
public class ArrayReader<T> : IList<T>
{
	/// <summary>
	/// The data.
	/// </summary>
	public T[] array;
	

	/// <summary>
	/// Stores the reference without copying, so later edits to the caller's array show up here.
	/// </summary>
	public ArrayReader( T[] array )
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


	public int Count
	{
		get
		{
			return array.Length;
		}
	}


	public IEnumerator<T> GetEnumerator()
	{
		return ((IEnumerable<T>) array).GetEnumerator();
	}


	IEnumerator IEnumerable.GetEnumerator()
	{
		return array.GetEnumerator();
	}


	public int IndexOf( T element )
	{
		return Array.IndexOf<T>( array, element );
	}


	public T this[ int index ]
	{
		get{ return array[index]; }

		// Writing by index throws even though the array is writable, keeping access through the
		// list strictly read-only.
		set{ throw new InvalidOperationException(); }
	}


	public bool Contains( T element )
	{
		return Array.IndexOf<T>(array, element) >= 0;
	}


	public void CopyTo( T[] target, int targetIndex )
	{
		// Copies from the last index down to 0, so element i lands at targetIndex + i; the target
		// needs length of at least targetIndex + Count.
		int i = array.Length - 1;

		while( i >= 0 )
		{
			target[i + targetIndex] = array[i];
			i--;
		}
	}


	public void Insert( int index, T element )
	{
		throw new InvalidOperationException();
	}


	public void Add( T element )
	{
		throw new InvalidOperationException();
	}


	public bool Remove( T element )
	{
		throw new InvalidOperationException();
	}


	public void RemoveAt( int index )
	{
		throw new InvalidOperationException();
	}


	public void Clear()
	{
		throw new InvalidOperationException();
	}
}
