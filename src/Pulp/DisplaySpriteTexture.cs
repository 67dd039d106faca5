using UnityEngine;

namespace Pulp
{
    /// Componnent that allows to display the texture of a sprite.
    public class DisplaySpriteTexture : SpritePropertyDisplayer
    {
        /// Event raised when an new texture is displayed.
        public Texture2DEvent onDisplay = new Texture2DEvent();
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
                // For a sprite packed into an atlas, texture is the atlas texture.
                onDisplay.Invoke(item ? item.texture : null);
            }
        }
    }
}
