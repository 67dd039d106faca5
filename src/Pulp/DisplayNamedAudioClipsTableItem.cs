/*
 * Looks up the clip named itemName in the displayed NamedAudioClipsTable and passes it to
 * onDisplay, or passes null when there is no table or no name. Changing ItemName runs the lookup
 * again at once.
 */
using UnityEngine;

namespace Pulp
{
    public class DisplayNamedAudioClipsTableItem : NamedAudioClipsTablePropertyDisplayer
    {
        public string ItemName
        {
            get
            {
                return itemName;
            }
            set
            {
                if (value != itemName)
                {
                    itemName = value;
                    Refresh();
                }
            }
        }
        public void SetNullItemName()
        {
            ItemName = string.Empty;
        }

        [Header("Parameters")]
        [SerializeField]
        private string itemName = string.Empty;

        protected override void OnDisplayedItemChange(NamedAudioClipsTable item)
        {
            // Skips a destroyed component that is still reached through the displayer's event.
            if (this == null)
            {
                return;
            }

            AudioClip value = null;
            // An empty name means no lookup, so onDisplay gets null.
            if (item != null && !string.IsNullOrEmpty(itemName))
            {
                item.TryGetItem(itemName, out value);
            }
            onDisplay.Invoke(value);
        }

        [Header("Events")]
        public AudioClipEvent onDisplay = new AudioClipEvent();
    }
}
