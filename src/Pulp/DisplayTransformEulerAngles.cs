using UnityEngine;

namespace Pulp
{
    /// Componnent that allows to display the euler angles of a transform.
    public class DisplayTransformEulerAngles : TransformPropertyDisplayer
    {
        /// Event raised when an new euler angles is displayed.
        public Vector3Event onDisplay = new Vector3Event();
        /// Event raised when the displayed item is null.
        public UnityEngine.Events.UnityEvent onNullItem = new UnityEngine.Events.UnityEvent();

        /// Sets the euler angles of the displayed transform.
        public void Set(Vector3 value)
        {
            var cur = Item;
            // Unity's == treats a destroyed transform as null, so Set does nothing unless a live
            // transform is displayed.
            if (cur != null)
            {
                cur.eulerAngles = value;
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
                // Angles are in degrees and read back in 0–360, so a value set as -90 is displayed
                // as 270.
                onDisplay.Invoke(item ? item.eulerAngles : new Vector3());
            }
        }
    }
}
