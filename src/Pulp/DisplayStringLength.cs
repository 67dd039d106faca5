/*
 * Reports the length of a displayed string through onDisplay, or raises onNullItem instead when
 * the string is null, so an empty string yields 0 rather than the null event. Also declares the
 * string displayer types.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Pulp
{
    public class DisplayStringLength : StringPropertyDisplayer
    {
        public IntEvent onDisplay = new IntEvent();
        public UnityEvent onNullItem = new UnityEvent();

        protected override void OnDisplayedItemChange(string item)
        {
            if (this == null)
            {
                return;
            }
            if (item == null)
            {
                onNullItem.Invoke();
            }
            else
            {
                onDisplay.Invoke(item.Length);
            }
        }
    }

    [DisallowMultipleComponent]
    public class StringDisplayer : ItemDisplayer<string, StringEvent>
    {
    }

    public abstract class StringPropertyDisplayer : PropertyDisplayer<string, StringEvent, StringDisplayer>
    {
    }
}
