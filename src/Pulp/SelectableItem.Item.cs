/*
 * Ties a selectable item to the item of the displayer on its object. It follows the displayer's
 * item changes and the selector's events, and raises onSelected or onDeselected only when the
 * selector reports that same item.
 */
namespace Pulp
{
    using System.Collections.Generic;

    public partial class SelectableItem<ITEM,EVENT, DISPLAYER>
    {
        //==============================================================================================================================
        /// <summary>
        /// The item of the displayer on this object, or default when there is none.
        /// </summary>
        public ITEM Item
        {
            get { return displayer != null ? displayer.Item : default(ITEM); }
        }

        //==============================================================================================================================
        private void StartListening()
        {
            // Drops earlier subscriptions first, so enabling twice never subscribes twice.
            StopListening();

            // Without a displayer, nothing reports item changes and Item stays default.
            if (displayer != null)
                displayer.onDisplayedItemChange.AddListener(OnItemChange);

            lastItem = Item;
            StartListening(selector);
        }

        //==============================================================================================================================
        private void OnItemSelected(ITEM item)
        {
            // Items are compared with the type's default equality, so a distinct but equal item
            // also matches; with no displayer, only a default item matches.
            if (EqualityComparer<ITEM>.Default.Equals(item, Item))
                onSelected.Invoke();
        }

        private void OnItemDeselected(ITEM item)
        {
            if (EqualityComparer<ITEM>.Default.Equals(item, Item))
                onDeselected.Invoke();
        }
    }
}
