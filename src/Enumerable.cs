using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// An allocation efficient structure which defines a custom enumerator to avoid issues with returning an
/// enumerator from a static function, which would introduce allocation as well.
/// Useful for cases in which you often need to allocate an enumeration with multiple layers of enumerator
/// funnelization and GC can't deal with that amounts easily (will tank performance).
/// </summary>
public struct Enumerable : IEnumerable
{
	/// <summary>
	/// A default-constructed struct has a null delegate, so GetEnumerator throws on it.
	/// </summary>
	private Func <IEnumerator> getEnumerator;

	public Enumerable(Func <IEnumerator> getEnumerator)
	{
		this.getEnumerator = getEnumerator;
	}

	public IEnumerator GetEnumerator()
	{
		return getEnumerator ();
	}
}

/// <summary>
/// An allocation efficient structure which defines a custom enumerator to avoid issues with returning an
/// enumerator from a static function, which would introduce allocation as well.
/// Useful for cases in which you often need to allocate an enumeration with multiple layers of enumerator
/// funnelization and GC can't deal with that amounts easily (will tank performance).
/// </summary>
/// <typeparam name="T">The 1st type parameter.</typeparam>
public struct Enumerable <T> : IEnumerable <T> {
	private Func <IEnumerator<T>> getEnumerator;

	public Enumerable(Func <IEnumerator<T>> getEnumerator)
	{
		this.getEnumerator = getEnumerator;
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return GetEnumerator ();
	}

	/// <summary>
	/// Every call invokes the delegate, so each enumeration gets whatever enumerator the delegate
	/// returns at that time.
	/// </summary>
	public IEnumerator<T> GetEnumerator()
	{
		return getEnumerator ();
	}
}
