/*
 * Checks that tapping a button wired by a persistent listener to
 * AnimatorBoolSetter.SetTrue("Open") sets the door Animator's "Open" bool. It also checks that the
 * opening state's behaviours then send their messages through the AnimatorTrigger to an
 * AnimatorTriggerListener in enter, half-time, exit order. PlayState plays the state by hand and
 * calls each behaviour frame by frame.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class AnimationTests : EngineTest
    {
        [Fact]
        public void TheStatesOfAnOpeningDoorSendTheirMessages()
        {
            AnimatorBoolSetter door = Build<AnimatorBoolSetter>("Door");
            door.target = door.gameObject.AddComponent<Animator>();
            AnimatorTrigger trigger = door.gameObject.AddComponent<AnimatorTrigger>();
            AnimatorTriggerListener listener = Build<AnimatorTriggerListener>("Sounds");
            listener.Target = trigger;
            // Only "Opened" has its own event; the test expects every other message to reach
            // onOtherMessage.
            listener.onSpecificMessage = new[] { new AnimatorTriggerListener.MessageEvent { message = "Opened" } };
            var heard = new List<string>();
            listener.onSpecificMessage[0].onInvoke.AddListener(m => heard.Add("specific " + m));
            listener.onOtherMessage.AddListener(m => heard.Add("other " + m));
            Button open = Build<Button>("Open");
            EngineHost.AddPersistentListener<string>(open.onClick, door.SetTrue, "Open");
            var start = ScriptableObject.CreateInstance<AnimationStartTrigger>();
            start.message = "Opening";
            var half = ScriptableObject.CreateInstance<AnimationTimedTrigger>();
            half.normalizedTime = 0.5f;
            half.message = "Half";
            var end = ScriptableObject.CreateInstance<AnimationEndTrigger>();
            end.message = "Opened";
            door.gameObject.SetActive(true);
            listener.gameObject.SetActive(true);
            open.gameObject.SetActive(true);

            EngineHost.Tap(open.gameObject);
            Assert.True(door.target.GetBool("Open"));
            // The stand-in runs no state machine: as Unity's would, "Open" plays the 1 s state "Opening" and calls its behaviours.
            PlayState(door.target, "Opening", start, half, end);

            // The order follows PlayState's calls: the start trigger at enter, the 0.5 timed
            // trigger during the updates, and the end trigger at exit. Only "Opened" reaches the
            // specific event.
            Assert.Equal(new[] { "other Opening", "other Half", "specific Opened" }, heard);
        }

        /// <summary>
        /// Plays the state, then gives every behaviour OnStateEnter with layer 0's info and
        /// OnStateUpdate after each frame until normalizedTime reaches 1. Last comes OnStateExit,
        /// always in the order the behaviours were passed.
        /// </summary>
        static void PlayState(Animator animator, string state, params StateMachineBehaviour[] behaviours)
        {
            animator.Play(state);
            foreach (var b in behaviours) b.OnStateEnter(animator, animator.GetCurrentAnimatorStateInfo(0), 0);
            // The check comes before each frame, so a state that is already at 1 gets no update
            // call at all.
            while (animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
            {
                EngineHost.RunFrame();
                foreach (var b in behaviours) b.OnStateUpdate(animator, animator.GetCurrentAnimatorStateInfo(0), 0);
            }
            foreach (var b in behaviours) b.OnStateExit(animator, animator.GetCurrentAnimatorStateInfo(0), 0);
        }
    }
}
