/*
 * Forwards a displayed string to onDisplay. The this != null test uses Unity's overloaded equality
 * to skip components that have been destroyed.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Pulp
{
    public class DisplayString : StringPropertyDisplayer
    {
        public StringEvent onDisplay = new StringEvent();

        protected override void OnDisplayedItemChange(string item)
        {
            if (this != null)
            {
                this.onDisplay.Invoke(item);
            }
        }
    }
}
