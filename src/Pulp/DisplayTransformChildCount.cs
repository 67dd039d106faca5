using UnityEngine;

namespace Pulp
{
    /// Componnent that allows to display the number of child of a transform.
    public class DisplayTransformChildCount : TransformPropertyDisplayer
    {
        /// Event raised when an new child count is displayed.
        public IntEvent onDisplay = new IntEvent();
        /// Event raised when the displayed item is null.
        public UnityEngine.Events.UnityEvent onNullItem = new UnityEngine.Events.UnityEvent();

        /// Called when the displayed transform change.
        /// Each time the value is changed, the `onDispplay` field is called with the value.
        protected override void OnDisplayedItemChange(Transform item)
        {
            // The 'this' is present for 'surprising' behaviour of Unity,
            // which can make this script to be null.
            if (this == null)
            {
                return;
            }

            // Unity's == also treats a destroyed transform as null, so it raises onNullItem
            // instead of a count.
            if (item == null)
            {
                onNullItem.Invoke();
            }
            else
            {
                // Counts direct children only, not deeper descendants.
                onDisplay.Invoke(item ? item.childCount : 0);
            }
        }
    }
}
