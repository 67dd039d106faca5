using UnityEngine;

namespace Pulp
{
    /// Componnent that allows to display the root of a transform.
    public class DisplayTransformRoot : TransformPropertyDisplayer
    {
        /// Event raised when an new root is displayed.
        public TransformEvent onDisplay = new TransformEvent();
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

            // Unity's == also treats a destroyed transform as null, so it raises onNullItem and
            // onDisplay never gets a placeholder.
            if (item == null)
            {
                onNullItem.Invoke();
            }
            else
            {
                // A transform without a parent is its own root, so a live item never yields null
                // here.
                onDisplay.Invoke(item ? item.root : null);
            }
        }
    }
}
