/*
 * Typed SetupParameter that stores the value and a matching event, and invokes that event with the
 * value.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Pulp
{
	public abstract class SetupParameter<T, EVENT> : SetupParameter
		where EVENT : UnityEvent<T>, new()
	{
		[SerializeField]
		private T paramValue;
		
		public bool displaySetupEvent = false;
		
		protected override UnityEventBase OnSetValueEvent { get{return onSetValue;}}
		
		public T ParamValue
		{
			get{return paramValue;}
			// Fires only when the new value differs under the default equality comparer, so
			// assigning the same value raises nothing.
			set
			{
				if(!EqualityComparer<T>.Default.Equals(value, paramValue))
				{
					paramValue = value;
					Invoke();
				}
			}
		}
		[HideInInspector]
		public EVENT onSetValue = new EVENT();
		
		public override void Invoke()
		{
			// Pushes the stored value whether or not it has changed.
			onSetValue.Invoke(paramValue);
		}
	}
}
