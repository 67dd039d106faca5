/*
 * Abstract component that picks the displayer prefab to use for a given item.
 */
using System;
using Pulp;
using UnityEngine;
using UnityEngine.Events;

[Obsolete]
public abstract class ItemDisplayersProvider<ITEM, EVENT, DISPLAYER> : MonoBehaviour
    where EVENT : UnityEvent<ITEM>, new()
    where DISPLAYER : ItemDisplayer<ITEM, EVENT>
{
    public abstract DISPLAYER GetDisplayerPrefab(ITEM item);
}
