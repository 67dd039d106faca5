/*
 * Exposes one bool parameter of the chosen Animator as Value. Without an animator, reading gives
 * false, and writing or Switch does nothing.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Pulp
{
	public class AnimatorBoolParameter : MonoBehaviour
	{		
		[SerializeField]
		private Animator animator;
		[SerializeField]
		private string parameterName;

		public Animator Animator
		{
			get { return animator; }
			set { animator = value; }
		}

		public string ParameterName
		{
			get { return parameterName; }
			set { parameterName = value; }
		}

		public bool Value
		{
			get { return animator != null ? animator.GetBool(parameterName) : false; }
			set { if (animator != null) animator.SetBool(parameterName, value); }
		}

		public void Switch()
		{
			// Toggles by reading the current value and writing back its opposite.
			if (animator != null) animator.SetBool(parameterName, !animator.GetBool(parameterName));
		}
	}
}
