/*
 * Keeps any number of distinct selected items in a HashSet and raises onItemSelected or
 * onItemDeselected only when the set really changes. Duplicate selects and removals of unselected
 * items are silent because Add and Remove return false for them.
 */
using System.Collections.Generic;

namespace Pulp
{
    // Allows to select several items at a time
    public abstract class ItemsMultiSelector<ITEM, EVENT> : ItemsSelectorBase<ITEM, EVENT>
        where EVENT : UnityEngine.Events.UnityEvent<ITEM>, new()
    {
        [UnityEngine.Header("Events")]
        public EVENT onItemSelected = new EVENT();
        public EVENT onItemDeselected = new EVENT();
        

        //==================================================================================================================================
        private HashSet<ITEM> selectedItems = new HashSet<ITEM>();

        //==================================================================================================================================
        public override EVENT OnItemSelectedEvent
        {
            get { return onItemSelected; }
        }

        public override EVENT OnItemDeselectedEvent
        {
            get { return onItemDeselected; }
        }

        //==================================================================================================================================
        public override bool IsSelected(ITEM item)
        {
            return selectedItems.Contains(item);
        }

        //==================================================================================================================================
        public override void Select(ITEM item)
        {
            // Example: selecting A twice adds it once, so onItemSelected fires a single time.
            if (selectedItems.Add(item))
                onItemSelected.Invoke(item);
        }

        //==================================================================================================================================
        public override void Deselect(ITEM item)
        {
            if (selectedItems.Remove(item))
                onItemDeselected.Invoke(item);
        }

        //==================================================================================================================================
        public override void DeselectAll()
        {
            // The items are taken as an array before the set is cleared, so listeners can select
            // or deselect during the notifications below.
            ITEM[] selectedItemsToRemove = CollectionUtils.ToArray<ITEM>(selectedItems);

            selectedItems.Clear();

            // Walks the array backwards; an item that a listener selected again during an earlier
            // notification is back in the set and gets no deselect event. Example: with A and B
            // cleared, if the first handler called selects the other item, that item is skipped.
            for (int i = selectedItemsToRemove.Length - 1; i >= 0; --i)
            {
                ITEM item = selectedItemsToRemove[i];
                if (!selectedItems.Contains(item))
                    onItemDeselected.Invoke(item);
            }
        }

        //==================================================================================================================================
        public override IEnumerator<ITEM> GetSelectedItemsEnumerator()
        {
            // Returns the set's own enumerator, so changing the selection while iterating makes
            // HashSet throw InvalidOperationException.
            return selectedItems.GetEnumerator();
        }
    }
}
