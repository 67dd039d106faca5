/*
 * Abstract item source: subclasses supply Items, and ItemsList rebuilds when onRefresh fires.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

[Obsolete]
public abstract class ItemsProvider<ITEM> : MonoBehaviour
{
    public UnityEvent onRefresh;

    public abstract List<ITEM> Items
    {
        get;
    }
}
