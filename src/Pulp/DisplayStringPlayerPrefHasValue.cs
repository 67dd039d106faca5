/*
 * Turns the displayed StringPlayerPref into one of three events: onNullItem when there is no pref,
 * onFalse when its value is null or empty, and onTrue otherwise.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

namespace Pulp
{
    public class DisplayStringPlayerPrefHasValue : StringPlayerPrefPropertyDisplayer
    {
        protected override void OnDisplayedItemChange(StringPlayerPref item)
        {
            // Skips a component that was destroyed but still receives the event.
            if (this == null)
            {
                return;
            }

            if (item == null)
            {
                onNullItem.Invoke();
            }
            else if (string.IsNullOrEmpty(item.Value))
            {
                onFalse.Invoke();
            }
            else
            {
                onTrue.Invoke();
            }
        }

        public UnityEvent onTrue = new UnityEvent();
        public UnityEvent onFalse = new UnityEvent();
        public UnityEvent onNullItem = new UnityEvent();
    }
}
