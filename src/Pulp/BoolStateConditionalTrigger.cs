/*
 * On Invoke, reads the linked BoolState once and fires onTrue or onFalse to match it, or
 * onNullState when no state is linked; it does not subscribe, so state changes alone fire nothing.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

namespace Pulp
{
	internal class BoolStateConditionalTrigger : MonoBehaviour
	{
		[Header("Target")]
		[SerializeField]
		[FormerlySerializedAs("boolState")]
		private BoolState state;

		[Header("Events")]
		public UnityEvent onTrue = new UnityEvent();

		public UnityEvent onFalse = new UnityEvent();

		public UnityEvent onNullState = new UnityEvent();

		public BoolState State
		{
			get
			{
				return this.state;
			}
			set
			{
				this.state = value;
			}
		}

		[Obsolete]
		public void Test()
		{
			// Same as Invoke.
			this.Invoke();
		}

		public void Invoke()
		{
			if (this.state != null)
			{
				if (this.state.IsTrue)
				{
					this.onTrue.Invoke();
				}
				else
				{
					this.onFalse.Invoke();
				}
			}
			else
			{
				this.onNullState.Invoke();
			}
		}
	}
}
