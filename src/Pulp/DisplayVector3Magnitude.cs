using UnityEngine;

namespace Pulp
{
    /// Componnent that allows to display the magnitude of a vector3.
    public class DisplayVector3Magnitude : Vector3PropertyDisplayer
    {
        /// Event raised when an new magnitude is displayed.
        public FloatEvent onDisplay = new FloatEvent();

        /// Called when the displayed value change.
        /// Each time the value is changed, the `onDispplay` field is called with its magnitude.
        protected override void OnDisplayedItemChange(Vector3 item)
        {
            // The 'this' is present for 'surprising' behaviour of Unity,
            // which can make this script to be null.
            if (this == null)
            {
                return;
            }

            // Vector3 is a struct and can't be null, so there is no null branch. Example: (3,4,0)
            // gives 5.
            onDisplay.Invoke(item.magnitude);
        }
    }
}
