/*
 * Exposes one integer parameter of the chosen Animator as Value. Without an animator, reading
 * gives 0 and writing does nothing.
 */
using UnityEngine;

namespace Pulp
{
	public class AnimatorIntParameter : MonoBehaviour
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

		public int Value
		{
			get { return animator != null ? animator.GetInteger(parameterName) : 0; }
			set { if (animator != null) animator.SetInteger(parameterName, value); }
		}

		/// <summary>
		/// Fills animator from the same GameObject when the component is added or reset in the
		/// editor.
		/// </summary>
		private void Reset()
		{
			animator = GetComponent<Animator>();
		}
	}
}
