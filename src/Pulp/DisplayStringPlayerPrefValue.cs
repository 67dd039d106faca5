/*
 * Passes the displayed StringPlayerPref's value to onDisplay, or raises onNullItem when there is
 * none. Set writes into that same pref.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

namespace Pulp
{
    public class DisplayStringPlayerPrefValue : StringPlayerPrefPropertyDisplayer
    {
        /// <summary>
        /// Does nothing when no pref is displayed.
        /// </summary>
        public void Set(string value)
        {
            StringPlayerPref playerPref = Item;
            if (playerPref != null)
            {
                playerPref.Value = value;
            }
        }

        protected override void OnDisplayedItemChange(StringPlayerPref item)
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
                // A null or empty value still goes to onDisplay, not onNullItem.
                onDisplay.Invoke(item.Value);
            }
        }

        public StringEvent onDisplay = new StringEvent();
        public UnityEvent onNullItem = new UnityEvent();
    }
}
