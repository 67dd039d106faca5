/*
 * Sends message to the Animator's AnimatorTrigger once per visit, when the state's normalized time
 * reaches the threshold.
 */
using System.Collections.Generic;
using UnityEngine;

public class AnimationTimedTrigger : StateMachineBehaviour
{
	[Range(0.0f, 1.0f)]
	public float normalizedTime = 0.0f;
	public string message;

	private HashSet<Animator> triggered = new HashSet<Animator>();

	public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		// Add returns false for an animator already in the set, so it fires only once; exit
		// removes it so the next visit can fire again.
		if (stateInfo.normalizedTime >= normalizedTime && triggered.Add(animator)) Invoke(animator);
	}

	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		triggered.Remove(animator);
	}

	private void Invoke(Animator animator)
	{
		var animatorTrigger = animator.GetComponent<AnimatorTrigger>();
		if (animatorTrigger != null) animatorTrigger.Invoke(message);
	}
}
