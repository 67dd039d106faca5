/*
 * Extension giving the Animator's per-update delta time for its update mode, scaled by speed. For
 * example, speed 2 with fixedDeltaTime 0.02 gives 0.04.
 */
using UnityEngine;

public static class AnimatorUtils
{
	public static float GetDeltaTime(this Animator animator)
	{
		switch (animator.updateMode)
		{
			case AnimatorUpdateMode.AnimatePhysics:
				return animator.speed * Time.fixedDeltaTime;
			case AnimatorUpdateMode.UnscaledTime:
				return animator.speed * Time.unscaledDeltaTime;
			case AnimatorUpdateMode.Normal:
			default:
				return animator.speed * Time.deltaTime;
		}
	}
}
