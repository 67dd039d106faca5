/*
 * Reports the displayed UnityObjectSet's Count through onDisplay, or raises onNullItem when no set
 * is displayed.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

namespace Pulp
{
    public class DisplayUnityObjectSetCount : UnityObjectSetPropertyDisplayer
    {
        protected override void OnDisplayedItemChange(UnityObjectSet item)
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
                // An empty set sends 0 rather than onNullItem.
                onDisplay.Invoke(item.Count);
            }
        }

        public IntEvent onDisplay = new IntEvent();
        public UnityEvent onNullItem = new UnityEvent();
    }
}
