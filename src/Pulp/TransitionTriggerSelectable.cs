/*
 * A UI Selectable that keeps its usual visual transition and also fires an event for each
 * selection state the Selectable machinery moves it into.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Pulp
{
    public class TransitionTriggerSelectable : Selectable
    {
  // -- Events --
  [Header("Transition Events")]

    public UnityEvent onNormal = new UnityEvent();
        public UnityEvent onHighlighted = new UnityEvent();
        public UnityEvent onPressed = new UnityEvent();
        public UnityEvent onDisabled = new UnityEvent();

        // == Methods ==

        protected override void DoStateTransition(SelectionState state, bool instant)
        {
            // The base call runs first, so the built-in color, sprite or animation transition
            // happens before listeners react.
            base.DoStateTransition(state, instant);

            // Any state without a case here fires no event.
            switch (state)
            {
                case SelectionState.Normal:
                    this.onNormal.Invoke();
                    break;

                case SelectionState.Highlighted:
                    this.onHighlighted.Invoke();
                    break;

                case SelectionState.Pressed:
                    this.onPressed.Invoke();
                    break;

                case SelectionState.Disabled:
                    this.onDisabled.Invoke();
                    break;
            }
        }
    }
}
