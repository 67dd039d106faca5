/*
 * Sets an Animator trigger, either the configured parameterName or a name passed in. The PlayAnim
 * overloads just forward to SetTrigger, and nothing happens without an animator.
 */
using System;
using UnityEngine;

namespace Pulp
{
	[Obsolete("Call Animator.SetTrigger instead")]
	public class AnimatorTriggerController : MonoBehaviour
	{
		public string parameterName;
		public Animator animator;
		
		[Obsolete("Use SetTrigger instead")]
		public void PlayAnim()
		{
			SetTrigger();
		}

		public void SetTrigger()
		{
			SetTrigger(parameterName);
		}


		[Obsolete("Use SetTrigger instead")]
		public void PlayAnim(string triggerName)
		{
			SetTrigger(triggerName);
		}

		public void SetTrigger(string triggerName)
		{
			if (animator != null) animator.SetTrigger(triggerName);
		}
	}
}
