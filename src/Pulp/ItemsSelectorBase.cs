/*
 * Defines the selection contract shared by single and multi selectors: select, deselect, clear,
 * membership test and enumeration. The events are exposed through OnItemSelectedEvent and
 * OnItemDeselectedEvent so callers such as SelectableItem can subscribe without knowing the
 * concrete selector. Toggling is built only on IsSelected, Select and Deselect, so subclasses need
 * not override it.
 */
using System.Collections.Generic;

namespace Pulp
{
    public abstract class ItemsSelectorBase<ITEM, EVENT> : UnityEngine.MonoBehaviour
        where EVENT : UnityEngine.Events.UnityEvent<ITEM>, new()
    {
        //==============================================================================================================================
        public abstract EVENT OnItemSelectedEvent { get; }

        //==============================================================================================================================
        public abstract EVENT OnItemDeselectedEvent { get; }

        //==============================================================================================================================
        public abstract void Select(ITEM item);

        //==============================================================================================================================
        public abstract void Deselect(ITEM item);

        //==============================================================================================================================
        public abstract void DeselectAll();
        
        //==============================================================================================================================
        public abstract bool IsSelected(ITEM item);
        
        //==============================================================================================================================
        public abstract IEnumerator<ITEM> GetSelectedItemsEnumerator();

        //==============================================================================================================================
        public virtual IEnumerable<ITEM> SelectedItems
        {
            // Hands over the enumerator factory as a delegate rather than a ready enumerator.
            get { return new Enumerable<ITEM>(GetSelectedItemsEnumerator); }
        }

        //==============================================================================================================================
        public virtual void SwitchItemSelection(ITEM item)
        {
            // A null item is neither selected nor deselected; ReferenceEquals keeps a destroyed
            // Unity object from being treated as null here.
            if (ReferenceEquals(item, null))
                return;

            // Example: on an ItemSelector holding A, switching A deselects it, while switching B
            // replaces A with B.
            if (IsSelected(item))
                Deselect(item);
            else
                Select(item);
        }
    }
}
