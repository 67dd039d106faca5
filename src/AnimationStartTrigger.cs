/*
 * On entering the state, passes message to the AnimatorTrigger on the Animator's GameObject, if
 * one exists.
 */
using UnityEngine;

public class AnimationStartTrigger : StateMachineBehaviour {
	public string message;

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		var animatorTrigger = animator.GetComponent<AnimatorTrigger>();
		if (animatorTrigger != null) { animatorTrigger.Invoke(message); }
	}
}
