/*
 * Sets triggerName once, after a delay drawn at random on each entry into the state. The delay
 * counts down with the Animator's own delta time, and timers and visit counts are kept per
 * Animator.
 */
using System.Collections.Generic;
using UnityEngine;

public class SetTriggerAfterRandomDelay : StateMachineBehaviour
{
    public string triggerName;
    public float minDelay = 1;
    public float maxDelay = 10;

    private Dictionary<Animator, float> timers = new Dictionary<Animator, float>();

    /// <summary>
    /// Number of visits per animator whose exit has not run yet.
    /// </summary>
    private Dictionary<Animator, int> visits = new Dictionary<Animator, int>();

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Each entry draws a new delay, replacing any timer still pending.
        timers[animator] = Random.Range(minDelay, maxDelay);
        int count;
        // TryGetValue leaves count at 0 when the animator is absent, so a first visit stores 1.
        visits.TryGetValue(animator, out count);
        visits[animator] = count + 1;
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        int count;
        // When an entry comes before the previous exit, the count is 2 and the exit lowers it to
        // 1, keeping the timer. Only the last exit removes the timer.
        if (visits.TryGetValue(animator, out count) && count > 1)
        {
            visits[animator] = count - 1;
        }
        else
        {
            visits.Remove(animator);
            timers.Remove(animator);
        }
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        float time;
        if(timers.TryGetValue(animator, out time))
        {
            // GetDeltaTime follows the update mode and animator.speed, so a 3 second delay at
            // speed 2 ends after about 1.5 seconds.
            time -= animator.GetDeltaTime();
            if (time <= 0)
            {
                // The timer is removed before firing, so the trigger is set only once per drawn
                // delay.
                timers.Remove(animator);
                animator.SetTrigger(triggerName);
            }
            else
            {
                timers[animator] = time;
            }
        }
    }
}
