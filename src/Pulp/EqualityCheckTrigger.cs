using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Pulp
{
	/// <summary>
	/// A generic arbitrarily-typed versatile <c>EqualityCheckTrigger</c>.
	/// </summary>

	public abstract class EqualityCheckTrigger<T> : MonoBehaviour, IRefreshable
	{
		[Header("Compared Values")]
		[SerializeField]
		T first;
		[SerializeField]
		T second;

		[Header("Parameters")]
		[SerializeField]
		bool autoRefresh = true;

		[SerializeField]
		RefreshTime refreshTime = RefreshTime.Immediate;

		[Header("Events")]
		public UnityEvent onEqual = new UnityEvent();
		public UnityEvent onNotEqual = new UnityEvent();
		
		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="Pulp.EqualityCheckTrigger`1"/> auto refresh.
		/// </summary>
		public bool AutoRefresh
		{
			get
			{
				return autoRefresh;
			}
			set
			{
				// Turning auto refresh back on schedules a refresh, so changes made while it was
				// off are applied.
				if (value != autoRefresh)
				{
					autoRefresh = value;
					if (value)
					{
						SetDirty();
					}
				}
			}
		}
		
		public RefreshTime RefreshTime
		{
			get
			{
				return refreshTime;
			}
			set
			{
				refreshTime = value;
			}
		}
		
		/// <summary>
		/// Gets or sets the first compared value.
		/// </summary>
		public T First
		{
			get
			{
				return first;
			}
			set
			{
				// Only a real change marks the component dirty. Equality goes through the virtual
				// Equals, so subclasses control what counts as a change.
				if (!Equals(value, first))
				{
					first = value;
					if (autoRefresh)
					{
						SetDirty();
					}
				}
			}
		}
		
		/// <summary>
		/// Gets or sets the second compared value.
		/// </summary>
		
		public T Second
		{
			get
			{
				return second;
			}
			set
			{
				if (!Equals(value, second))
				{
					second = value;
					if (autoRefresh)
					{
						SetDirty();
					}
				}
			}
		}

		/// <summary>
		/// Schedules a refresh on enable, so listeners get the current result after activation.
		/// </summary>
		void OnEnable()
		{
			if (autoRefresh)
			{
				SetDirty();
			}
		}
		
		/// <summary>
		/// Sets the dirty.
		/// </summary>
		
		public void SetDirty()
		{
			// The refresh is deferred to the refresher, at the time given by RefreshTime, instead
			// of running here.
			RefreshablesRefresherUtils.SetDirty(this);
		}

		/// <summary>
		/// Tests the values equality.
		/// </summary>
		
		public virtual bool Equals(T first, T second)
		{
			// EqualityComparer<T>.Default handles null for reference types and avoids boxing for
			// value types.
			return EqualityComparer<T>.Default.Equals(first, second);
		}
		
		/// <summary>
		/// Refresh this instance.
		/// </summary>

		public void Refresh()
		{
			if (Equals(first, second))
			{
				onEqual.Invoke();
			}
			else
			{
				onNotEqual.Invoke();
			}
		}
	}

	/// <summary>
	/// A specialization for <c>ulong</c>.
	/// </summary>
	
	public class UlongEqualityCheckTrigger : EqualityCheckTrigger<ulong>
	{
		/// <summary>
		/// An int entry point for inspector events. A negative int wraps on the cast, so -1 becomes
		/// 18446744073709551615.
		/// </summary>
		public void SetFirst(int value)
		{
			First = (ulong)value;
		}
		
		
		public void SetSecond(int value)
		{
			Second = (ulong)value;
		}
	}
}
