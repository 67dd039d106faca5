/*
 * Declares the BoolAsset event, property-displayer base and item displayer types, plus a property
 * displayer that raises onTrue, onFalse or onNullItem for the displayed BoolAsset and can write
 * Value back through Set.
 */
using System;
using UnityEngine;

using Pulp;

namespace Pulp
{
    [Serializable]
    public class BoolAssetEvent : UnityEngine.Events.UnityEvent<BoolAsset>
    { }

    public abstract class BoolAssetPropertyDisplayer : PropertyDisplayer<BoolAsset, BoolAssetEvent, BoolAssetDisplayer>
    { }

    [DisallowMultipleComponent]
    public class BoolAssetDisplayer : ItemDisplayer<BoolAsset, BoolAssetEvent>
    { }


    public class DisplayBoolAssetValue : BoolAssetPropertyDisplayer
    {
        public UnityEngine.Events.UnityEvent onTrue = new UnityEngine.Events.UnityEvent();
        public UnityEngine.Events.UnityEvent onFalse = new UnityEngine.Events.UnityEvent();
        public UnityEngine.Events.UnityEvent onNullItem = new UnityEngine.Events.UnityEvent();

        /// <summary>
        /// Writes to whichever asset is displayed at the moment; with no item displayed the call
        /// does nothing.
        /// </summary>
        public void Set(bool value)
        {
            var boolAsset = Item;
            if (boolAsset != null)
                boolAsset.Value = value;
        }

        protected override void OnDisplayedItemChange(BoolAsset item)
        {
            // Unity's overloaded equality makes a destroyed component compare equal to null, so a
            // late notification is ignored.
            if (this == null)
                return;

            if (item == null)
                onNullItem.Invoke();
            else
            {
                if (item.Value)
                    onTrue.Invoke();
                else
                    onFalse.Invoke();
            }
        }
    }
}
