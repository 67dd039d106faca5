/*
 * On Invoke, gathers the value of every entry whose state is set, passes them to
 * CompositeConditionTypeUtils.Test with the chosen condition, and fires onTrue or onFalse from the
 * outcome.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Pulp
{
	public class BoolStatesConditionalTrigger : MonoBehaviour
	{
		public CompositeConditionType condition;

		public List<BoolStatesConditionalTrigger.Entry> states = new List<BoolStatesConditionalTrigger.Entry>();

		public UnityEvent onTrue = new UnityEvent();

		public UnityEvent onFalse = new UnityEvent();

		public void Invoke()
		{
			if (CompositeConditionTypeUtils.Test(this.condition, new Enumerable<bool>(new Func<IEnumerator<bool>>(this.EnumStates))))
			{
				this.onTrue.Invoke();
			}
			else
			{
				this.onFalse.Invoke();
			}
		}

		private IEnumerator<bool> EnumStates()
		{
			// Walks the list from last to first and skips entries with no state.
			int i = this.states.Count - 1;
			while (i >= 0)
			{
				if (this.states[i].state != null)
				{
					yield return this.states[i].Value;
				}
				i--;
			}
			yield break;
		}

		[Serializable]
		public struct Entry
		{
			public BoolState state;

			public bool reverse;

			public bool Value
			{
				get
				{
					// Equals IsTrue when reverse is off and its inverse when reverse is on.
					return !(this.reverse == this.state.IsTrue);
				}
			}
		}
	}
}
