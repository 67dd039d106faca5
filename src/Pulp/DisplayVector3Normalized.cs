using UnityEngine;

namespace Pulp
{
    /// Componnent that allows to display the normlized of a vector3.
    public class DisplayVector3Normalized : Vector3PropertyDisplayer
    {
        /// Event raised when an new normalized is displayed.
        public Vector3Event onDisplay = new Vector3Event();

        /// Called when the displayed value change.
        /// Each time the value is changed, the `onDispplay` field is called with its normalized.
        protected override void OnDisplayedItemChange(Vector3 item)
        {
            // The 'this' is present for 'surprising' behaviour of Unity,
            // which can make this script to be null.
            if (this == null)
            {
                return;
            }

            // Unity returns the zero vector when a vector is too small to normalize. Example:
            // (3,4,0) gives (0.6,0.8,0).
            onDisplay.Invoke(item.normalized);
        }
    }
}
