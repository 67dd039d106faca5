using UnityEngine;

namespace Pulp
{
    /// Componnent that allows to display the local rotation of a transform.
    public class DisplayTransformLocalRotation : TransformPropertyDisplayer
    {
        /// Event raised when an new local rotation is displayed.
        public QuaternionEvent onDisplay = new QuaternionEvent();
        /// Event raised when the displayed item is null.
        public UnityEngine.Events.UnityEvent onNullItem = new UnityEngine.Events.UnityEvent();

        /// Sets the local rotation of the displayed transform.
        public void Set(Quaternion value)
        {
            var cur = Item;
            // Unity's == treats a destroyed transform as null, so Set does nothing unless a live
            // transform is displayed.
            if (cur != null)
            {
                cur.localRotation = value;
            }
        }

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

            // A destroyed transform also takes this branch, so onDisplay never gets a placeholder.
            if (item == null)
            {
                onNullItem.Invoke();
            }
            else
            {
                // Relative to the parent. For a transform without a parent it equals rotation.
                onDisplay.Invoke(item ? item.localRotation : new Quaternion());
            }
        }
    }
}
