/*
 * Declares the sprite item displayer and a set of property displayers that each send one value of
 * the displayed Sprite, or raise onNullItem when there is none. SpritePropertyDisplayer sits in
 * the global namespace while the other types are inside Pulp.
 */
using UnityEngine;

using Pulp;

public abstract class SpritePropertyDisplayer : PropertyDisplayer<Sprite, SpriteEvent, SpriteDisplayer>
{ }

#region Pulp

namespace Pulp
{
    [DisallowMultipleComponent]
    public class SpriteDisplayer : ItemDisplayer<Sprite, SpriteEvent>
    {
        //==============================================================================================================================
        [ExposeMethod]
        public static Vector2 GetSize(Sprite item)
        {
            // Size of the sprite's rectangle in texture pixels; a null sprite is not checked here.
            // Example: a sprite cut from a 64 x 32 region returns (64, 32).
            return new Vector2(item.rect.width, item.rect.height);
        }
    }


    /// <summary>
    /// Trigger component specialised for sprites; its body is empty, so all behaviour comes from
    /// DisplayedItemActionTrigger.
    /// </summary>
    public class DisplayedSpriteActionTrigger : DisplayedItemActionTrigger<Sprite, SpriteEvent, SpriteDisplayer>
    { }


    public class DisplaySprite : SpritePropertyDisplayer
    {
        public SpriteEvent onDisplay = new SpriteEvent();

        protected override void OnDisplayedItemChange(Sprite item)
        {
            if (this == null)
                return;

            // Unlike the other sprite displayers, a null sprite is forwarded to onDisplay rather
            // than raising a separate event.
            onDisplay.Invoke(item);
        }
    }


    public class DisplaySpritePivot : SpritePropertyDisplayer
    {
        public Vector2Event onDisplay = new Vector2Event();
        public UnityEngine.Events.UnityEvent onNullItem = new UnityEngine.Events.UnityEvent();

        protected override void OnDisplayedItemChange(Sprite item)
        {
            if (this == null)
                return;

            if (item == null)
                onNullItem.Invoke();
            else
                onDisplay.Invoke(item != null ? item.pivot : Vector2.zero);
        }
    }


    public class DisplaySpritePixelHeight : SpritePropertyDisplayer
    {
        public FloatEvent onDisplay = new FloatEvent();
        public UnityEngine.Events.UnityEvent onNullItem = new UnityEngine.Events.UnityEvent();

        protected override void OnDisplayedItemChange(Sprite item)
        {
            if (this == null)
                return;

            if (item == null)
                onNullItem.Invoke();
            else
                onDisplay.Invoke(item.rect.height);
        }
    }


    public class DisplaySpritePixelsPerUnit : SpritePropertyDisplayer
    {
        public FloatEvent onDisplay = new FloatEvent();
        public UnityEngine.Events.UnityEvent onNullItem = new UnityEngine.Events.UnityEvent();

        protected override void OnDisplayedItemChange(Sprite item)
        {
            if (this == null)
                return;

            if (item == null)
                onNullItem.Invoke();
            else
                onDisplay.Invoke(item != null ? item.pixelsPerUnit : 0.0f);
        }
    }


    public class DisplaySpritePixelWidth : SpritePropertyDisplayer
    {
        public FloatEvent onDisplay = new FloatEvent();
        public UnityEngine.Events.UnityEvent onNullItem = new UnityEngine.Events.UnityEvent();

        protected override void OnDisplayedItemChange(Sprite item)
        {
            if (this == null)
                return;

            if (item == null)
                onNullItem.Invoke();
            else
                onDisplay.Invoke(item.rect.width);
        }
    }
}

#endregion
