using UnityEngine;

namespace Pulp
{
    /// Componnent that allows to display a given axis of a Vector3.
    public class DisplayVector3Axis : Vector3PropertyDisplayer
    {
        public Axis3 axis;
        /// Event raised when an new axis value is displayed.
        public FloatEvent onDisplay = new FloatEvent();

        /// Gets/sets the displayed axis.
        public Axis3 Axis
        {
            get
            {
                return axis;
            }
            set
            {
                // Refresh runs only on an actual change. Assigning the public axis field directly
                // skips it.
                if (value != axis)
                {
                    axis = value;
                    Refresh();
                }
            }
        }

        /// Called when the displayed value change.
        /// Each time the value is changed, the `onDispplay` field is called with the selected axis of the value.
        protected override void OnDisplayedItemChange(Vector3 item)
        {
            // The 'this' is present for 'surprising' behaviour of Unity,
            // which can make this script to be null.
            if (this == null)
            {
                return;
            }

            // With None nothing is raised, so listeners keep the previous value.
            if (axis != Axis3.None)
            {
                // Vector3's indexer accepts only 0, 1 and 2, so every Axis3 value other than None
                // must map to one of them.
                onDisplay.Invoke(item[(int)axis]);
            }
        }
    }
}
