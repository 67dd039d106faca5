/*
 * Two obsolete providers whose content comes straight from serialized fields: one returns a single
 * prefab for every item, and the other exposes a stored list and raises onRefresh when that list
 * is replaced.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The prefab field is serialised, so it is assigned in the Inspector.
/// </summary>
[System.Obsolete]
public abstract class SimpleItemDisplayersProvider<ITEM, EVENT, DISPLAYER>
    : ItemDisplayersProvider<ITEM, EVENT, DISPLAYER>
    where EVENT : UnityEngine.Events.UnityEvent<ITEM>, new()
    where DISPLAYER : Pulp.ItemDisplayer<ITEM, EVENT>
{
    [SerializeField]
    private DISPLAYER displayerPrefab;

    //==============================================================================================================================
    public override DISPLAYER GetDisplayerPrefab(ITEM item)
    {
        // The item argument is ignored, so every item gets the same prefab.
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
        // Keeps the caller's list reference; later edits to that list are not followed by
        // onRefresh unless SetItems is called again.
        items = value;
        onRefresh.Invoke();
    }

    //==============================================================================================================================
    protected virtual void OnValidate()
    {
        // Inspector edits raise onRefresh only in the editor during play mode.
        if (Application.isEditor && Application.isPlaying)
            onRefresh.Invoke();
    }
}
