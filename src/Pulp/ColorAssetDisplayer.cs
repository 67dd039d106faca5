/*
 * Declares the ColorAsset event, property-displayer base and item displayer types, plus a property
 * displayer that sends the displayed asset's Color through onDisplay or raises onNullItem when
 * nothing is displayed.
 */
using System;
using UnityEngine;

using Pulp;

namespace Pulp
{
    [Serializable]
    public class ColorAssetEvent : UnityEngine.Events.UnityEvent<ColorAsset>
    { }

    public abstract class ColorAssetPropertyDisplayer : PropertyDisplayer<ColorAsset, ColorAssetEvent, ColorAssetDisplayer>
    { }

    [DisallowMultipleComponent]
    public class ColorAssetDisplayer : ItemDisplayer<ColorAsset, ColorAssetEvent>
    { }


    public class DisplayColorAssetColor : ColorAssetPropertyDisplayer
    {
        public ColorEvent onDisplay = new ColorEvent();
        public UnityEngine.Events.UnityEvent onNullItem = new UnityEngine.Events.UnityEvent();

        /// <summary>
        /// Assigns the displayed asset's Color; ignored while no item is displayed.
        /// </summary>
        public void Set(Color value)
        {
            var colorAsset = Item;
            if (colorAsset != null)
                colorAsset.Color = value;
        }

        protected override void OnDisplayedItemChange(ColorAsset item)
        {
            // Skips handling once this component has been destroyed.
            if (this == null)
                return;

            if (item == null)
                onNullItem.Invoke();
            else
                onDisplay.Invoke(item.Color);
        }
    }
}
