using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Pulp
{
	/// <summary>
	/// A versatile conditional trigger : tells if its value is in a list or not.
	/// </summary>

	public abstract class IsValueInListConditionalTrigger<T>
		: MonoBehaviour
			, IRefreshable
	{
		[SerializeField]
		public T value;

		[Header("Parameters")]
		[SerializeField]
		List<T> list = new List<T>();

		[Header("Events")]
		public UnityEvent onTrue = new UnityEvent();
		public UnityEvent onFalse = new UnityEvent();

		/// <summary>
		/// Gets or sets the value.
		/// </summary>
		public T Value
		{
			get
			{
				return value;
			}
			set
			{
				// Only a real change schedules a refresh.
				if (!EqualityComparer<T>.Default.Equals(value, this.value))
				{
					this.value = value;
					RefreshablesRefresherUtils.SetDirty(this);
				}
			}
		}
		
		public RefreshTime RefreshTime
		{
			get
			{
				// Always refreshed in LateUpdate, so several changes in one frame give a single
				// evaluation.
				return RefreshTime.LateUpdate;
			}
		}
		
		/// <summary>
		/// Sets the list.
		/// </summary>
		public void SetList(IEnumerable<T> values)
		{
			// Skips the copy and refresh when the content is unchanged. The values argument is
			// enumerated again by AddRange.
			if (! list.ContentEquals(values))
			{
				list.Clear();
				list.AddRange(values);
				RefreshablesRefresherUtils.SetDirty(this);
			}
		}

		/// <summary>
		/// Triggers True or False events depending on wether the Value is in the list or not.
		/// </summary>

		public void Refresh()
		{
			// List.Contains uses default equality, so strings compare by value with case
			// significant.
			if (list.Contains(value))
			{
				onTrue.Invoke();
			}
			else
			{
				onFalse.Invoke();
			}
		}
	}
}
