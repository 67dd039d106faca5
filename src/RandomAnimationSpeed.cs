/*
 * On entering the state, sets the whole Animator's speed to a random value between min and max and
 * leaves it set after the state exits.
 */
using UnityEngine;
using HeavyDutyInspector;

public class RandomAnimationSpeed : StateMachineBehaviour
{
    [Header("Speed :")]
    public float min;

    [Header("Speed :")]
    public float max;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.speed = UnityEngine.Random.Range(min, max);
    }
}
