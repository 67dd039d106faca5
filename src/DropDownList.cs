/*
 * Adds single selection on top of ItemsList. Each element built by Refresh gets OnSelectItem
 * attached to its OnSelectEvent, so a click stores the item, copies it into selectedItemDisplayer,
 * raises onSelectedItemChanged and hides the container. SetListVisibility and SwitchListVisibility
 * show or hide the container's GameObject. GetValidItem lets subclasses map a wanted value onto
 * one the provider actually lists.
 */
using System;
using System.Collections.Generic;
using Pulp;
using UnityEngine;
using UnityEngine.Events;

[Obsolete]
public class DropDownList<ITEM, EVENT, ITEMS_PROVIDER, ELEMENT, ELEMENTS_PROVIDER, SELECTED_ITEM_DISPLAYER> :
    ItemsList<ITEM, EVENT, ITEMS_PROVIDER, ELEMENT, ELEMENTS_PROVIDER>
    where EVENT : UnityEvent<ITEM>, new()
    where ITEMS_PROVIDER : ItemsProvider<ITEM>
    where ELEMENT : ItemDisplayer<ITEM, EVENT>, IDropDownListElement<ITEM, EVENT>
    where ELEMENTS_PROVIDER : ItemDisplayersProvider<ITEM, EVENT, ELEMENT>
    where SELECTED_ITEM_DISPLAYER : ItemDisplayer<ITEM, EVENT>
{
    public ITEM SelectedItem
    {
        get
        {
            return selectedItem;
        }
    }

    public SELECTED_ITEM_DISPLAYER selectedItemDisplayer;

    #region ProtectedFunctions
    /// <summary>
    /// Keeps desiredValue when the provider lists it, and otherwise lets disallowEmptyResult
    /// decide. Example: with items [null, a, b] and desired c, true gives a and false gives
    /// default. With no items, or only null items, true returns desiredValue unchanged.
    /// </summary>
    protected virtual ITEM GetValidItem(ITEM desiredValue)
    {
        List<ITEM> items = itemsProvider != null ? itemsProvider.Items : null;
        if (items == null || items.Count == 0)
        {
            return disallowEmptyResult ?
                desiredValue :
                default(ITEM);
        }
        else
        {
            if (items.Contains(desiredValue))
            {
                return desiredValue;
            }
            else
            {
                if (disallowEmptyResult)
                {
                    for (int i = 0, count = items.Count; i < count; i++)
                    {
                        if (items[i] != null)
                        {
                            return items[i];
                        }
                    }
                    return desiredValue;
                }
                else
                {
                    return default(ITEM);
                }
            }
        }
    }
    #endregion ProtectedFunctions

    #region PublicFunctions
    /// <summary>
    /// Read by GetValidItem: when true, it prefers a real item or the wanted value over
    /// default(ITEM).
    /// </summary>
    public bool disallowEmptyResult = false;

    public EVENT onSelectedItemChanged;

    /// <summary>
    /// Serialized so the choice is saved with the scene; it is read back through SelectedItem.
    /// </summary>
    [SerializeField]
    private ITEM selectedItem;

    /// <summary>
    /// Stores the choice, shows it in selectedItemDisplayer, raises onSelectedItemChanged and closes the list.
    /// </summary>
    protected virtual void OnSelectItem(ITEM item)
    {
        selectedItem = item;
        if (selectedItemDisplayer != null)
        {
            selectedItemDisplayer.Item = item;
        }
        onSelectedItemChanged.Invoke(item);
        SetListVisibility(false);
    }

    /// <summary>
    /// Rebuilds the elements, each of which reports its selection to OnSelectItem.
    /// </summary>
    public override void Refresh()
    {
        base.Refresh();
        foreach (ELEMENT element in displayers)
        {
            element.OnSelectEvent.AddListener(OnSelectItem);
        }
    }

    public virtual void SetListVisibility(bool visible)
    {
        // Awake sets container to this transform when none is assigned, so in that case this hides
        // the list's own object.
        container.gameObject.SetActive(visible);
    }

    public virtual void SwitchListVisibility()
    {
        // Flips the object's own activeSelf flag, whatever the state of its parents.
        container.gameObject.SetActive(
            !container.gameObject.activeSelf
            );
    }
}
#endregion PublicFunctions
