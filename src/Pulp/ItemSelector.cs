/*
 * Keeps at most one selected item and raises onItemDeselected for the previous item and
 * onItemSelected for the new one whenever the selection changes. Every change, whether from
 * Select, Deselect, DeselectAll or the Unity callbacks, goes through the SelectedItem setter, the
 * only place these events fire; Deselect just assigns the default value. The setter compares
 * against lastSelectedItem, so assigning the item already selected raises nothing.
 */
using System.Collections.Generic;

namespace Pulp
{
    // Selects the last item to be selected. Cannot have several items selected at a time.
    public abstract class ItemSelector<ITEM, EVENT> : ItemsSelectorBase<ITEM, EVENT>
        where EVENT : UnityEngine.Events.UnityEvent<ITEM>, new()
    {
        [UnityEngine.Header("Events")]
        public EVENT onItemSelected = new EVENT();
        public EVENT onItemDeselected = new EVENT();

        //===========================================================================================================
        private ITEM selectedItem = default(ITEM);
        /// <summary>
        /// Mirrors the item the last event pair was raised for; the setter compares against it
        /// rather than against selectedItem.
        /// </summary>
        private ITEM lastSelectedItem = default(ITEM);


        //===========================================================================================================
        public ITEM SelectedItem
        {
            get { return selectedItem; }
            set
            {
                if (!EqualityComparer<ITEM>.Default.Equals(value, lastSelectedItem))
                {
                    // ReferenceEquals ignores Unity's overloaded null, so a destroyed object still
                    // gets its deselect event; for a value type ITEM the check never skips.
                    if (!ReferenceEquals(lastSelectedItem, null))
                        onItemDeselected.Invoke(lastSelectedItem);

                    // Example: with A selected, setting B raises deselect for A, stores B, then
                    // raises select for B; setting null raises only the deselect.
                    lastSelectedItem = selectedItem = value;

                    if (!ReferenceEquals(value, null))
                        onItemSelected.Invoke(value);
                }
            }
        }

        //===========================================================================================================
        public override EVENT OnItemSelectedEvent
        {
            get { return onItemSelected; }
        }

        public override EVENT OnItemDeselectedEvent
        {
            get { return onItemDeselected; }
        }

        //===========================================================================================================
        protected virtual void OnValidate()
        {
            // Pushes the current value through the setter again while playing, so events fire only
            // if it differs from lastSelectedItem.
            if (UnityEngine.Application.isPlaying && isActiveAndEnabled)
                SelectedItem = selectedItem;
        }

        //===========================================================================================================
        protected virtual void Awake()
        {
            SelectedItem = selectedItem;
        }

        //===========================================================================================================
        protected virtual void OnDestroy()
        {
            // Clears the selection on destroy so listeners receive a final deselect for the held
            // item.
            Deselect();
        }

        //===========================================================================================================
        public override IEnumerator<ITEM> GetSelectedItemsEnumerator()
        {
            if (!ReferenceEquals(selectedItem, null))
                yield return selectedItem;
        }

        //===========================================================================================================
        public override void Select(ITEM item)
        {
            SelectedItem = item;
        }

        //===========================================================================================================
        public override void Deselect(ITEM item)
        {
            // Only clears when the given item is the current one; deselecting any other item does
            // nothing.
            if (IsSelected(item))
                Deselect();                
        }

        //===========================================================================================================
        public override void DeselectAll()
        {
            Deselect();
        }

        //===========================================================================================================
        public void Deselect()
        {
            SelectedItem = default(ITEM);
        }

        public override bool IsSelected(ITEM item)
        {
            // A null item is never reported as selected.
            return !ReferenceEquals(item, null) && EqualityComparer<ITEM>.Default.Equals(item, selectedItem);
        }
    }
}
