/*
 * Three event classes of the same shape hold listeners for two, three and four arguments in a set.
 * Invoke calls each listener with the given arguments.
 */
using System;
using System.Collections.Generic;
using Pulp;

/// <summary>
/// A lightweight event holding listeners taking two arguments.
/// </summary>
public class PulpEvent<T0, T1>
{
	/// <summary>
	/// The HashSet ignores adding an equal delegate twice, so a listener registered twice still
	/// runs once per Invoke. The set keeps no insertion order.
	/// </summary>
	HashSet<Action<T0, T1>> listeners = new HashSet<Action<T0, T1>>();

	public void AddListener(Action<T0, T1> listener)
	{
		listeners.Add(listener);
	}

	public void RemoveListener(Action<T0, T1> listener)
	{
		// Removing a listener that was never added does nothing.
		listeners.Remove(listener);
	}

	public void RemoveAllListeners()
	{
		listeners.Clear();
	}

	public void Invoke(T0 arg0, T1 arg1)
	{
		// Listeners are called from the returned array, highest index first. An exception from one
		// listener stops the rest from running.
		var listenerArray = listeners.ToArray();
		for (int i = listenerArray.Length - 1; i >= 0; --i)
		{
			listenerArray[i](arg0, arg1);
		}
	}
}

/// <summary>
/// A lightweight event holding listeners taking three arguments.
/// </summary>
public class PulpEvent<T0, T1, T2>
{
	/// <summary>
	/// Same rules as the two-argument event: duplicates are ignored and order is unspecified.
	/// </summary>
	HashSet<Action<T0, T1, T2>> listeners = new HashSet<Action<T0, T1, T2>>();

	public void AddListener(Action<T0, T1, T2> listener)
	{
		listeners.Add(listener);
	}

	public void RemoveListener(Action<T0, T1, T2> listener)
	{
		listeners.Remove(listener);
	}

	public void RemoveAllListeners()
	{
		listeners.Clear();
	}

	public void Invoke(T0 arg0, T1 arg1, T2 arg2)
	{
		var listenerArray = listeners.ToArray();
		for (int i = listenerArray.Length - 1; i >= 0; --i)
		{
			listenerArray[i](arg0, arg1, arg2);
		}
	}
}

/// <summary>
/// A lightweight event holding listeners taking four arguments.
/// </summary>
public class PulpEvent<T0, T1, T2, T3>
{
	/// <summary>
	/// Same rules again, for listeners taking four arguments.
	/// </summary>
	HashSet<Action<T0, T1, T2, T3>> listeners = new HashSet<Action<T0, T1, T2, T3>>();

	public void AddListener(Action<T0, T1, T2, T3> listener)
	{
		listeners.Add(listener);
	}

	public void RemoveListener(Action<T0, T1, T2, T3> listener)
	{
		listeners.Remove(listener);
	}

	public void RemoveAllListeners()
	{
		listeners.Clear();
	}

	public void Invoke(T0 arg0, T1 arg1, T2 arg2, T3 arg3)
	{
		var listenerArray = listeners.ToArray();
		for (int i = listenerArray.Length - 1; i >= 0; --i)
		{
			listenerArray[i](arg0, arg1, arg2, arg3);
		}
	}
}
