using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The prefab field is not serialised, so nothing assigns it here and it stays null unless set
/// elsewhere.
/// </summary>
[System.Obsolete]
public abstract class SimpleItemDisplayersProvider<ITEM, EVENT, DISPLAYER>
    : ItemDisplayersProvider<ITEM, EVENT, DISPLAYER>
    where EVENT : UnityEngine.Events.UnityEvent<ITEM>, new()
    where DISPLAYER : Pulp.ItemDisplayer<ITEM, EVENT>
{
    private DISPLAYER displayerPrefab;

    //==============================================================================================================================
    public override DISPLAYER GetDisplayerPrefab(ITEM item)
    {
        return displayerPrefab;
    }
}


[System.Obsolete]
public abstract class SimpleItemsProvider<ITEM> : ItemsProvider<ITEM>
{
    [SerializeField]
    private List<ITEM> items;

    //==============================================================================================================================
    public override List<ITEM> Items
    {
        get { return items; }
    }

    //==============================================================================================================================
    public virtual void SetItems(List<ITEM> value)
    {
        // The list is kept by reference; changing it later does not refresh until SetItems or
        // onRefresh is called.
        items = value;
        onRefresh.Invoke();
    }

    //==============================================================================================================================
    protected virtual void OnValidate()
    {
        // Lets edits in the Inspector during play mode refresh the displayed items.
        if (Application.isEditor && Application.isPlaying)
            onRefresh.Invoke();
    }
}
