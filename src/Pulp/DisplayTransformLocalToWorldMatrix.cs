using UnityEngine;

namespace Pulp
{
    /// Componnent that allows to display the local to world matrix of a transform.
    public class DisplayTransformLocalToWorldMatrix : TransformPropertyDisplayer
    {
        /// Event raised when an new local to world matrix is displayed.
        public Matrix4x4Event onDisplay = new Matrix4x4Event();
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
                // Includes every parent's transform. Unity exposes this matrix read-only, so there
                // is no Set here.
                onDisplay.Invoke(item ? item.localToWorldMatrix : new Matrix4x4());
            }
        }
    }
}
