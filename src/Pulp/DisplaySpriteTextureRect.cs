using UnityEngine;

namespace Pulp
{
    /// Componnent that allows to display the texture rect of a sprite.
    public class DisplaySpriteTextureRect : SpritePropertyDisplayer
    {
        /// Event raised when an new texture rect is displayed.
        public RectEvent onDisplay = new RectEvent();
        /// Event raised when the displayed item is null.
        public UnityEngine.Events.UnityEvent onNullItem = new UnityEngine.Events.UnityEvent();

        /// Called when the displayed sprite change.
        /// Each time the value is changed, the `onDispplay` field is called with the value.
        protected override void OnDisplayedItemChange(Sprite item)
        {
            // The 'this' is present for 'surprising' behaviour of Unity,
            // which can make this script to be null.
            if (this == null)
            {
                return;
            }

            // Unity's == also treats a destroyed sprite as null, so it raises onNullItem and
            // onDisplay never gets a placeholder.
            if (item == null)
            {
                onNullItem.Invoke();
            }
            else
            {
                // textureRect is the area actually used on the texture. Unity throws when it is
                // read for a sprite tightly packed in an atlas.
                onDisplay.Invoke(item ? item.textureRect : new Rect());
            }
        }
    }
}
