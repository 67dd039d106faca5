/*
 * Abstract list component fed by an ItemsProvider. While enabled, it listens to the provider's
 * onRefresh and calls Refresh. On disable, it unsubscribes and destroys every displayer it holds.
 * Enumerating it yields the Item of each displayer in order, so it reports what is shown rather
 * than what the provider holds.
 */
using System.Collections;
using System.Collections.Generic;
using Pulp;
using UnityEngine;
using UnityEngine.Events;

[System.Obsolete]
public abstract partial class ItemsList<ITEM, EVENT, ITEMS_PROVIDER, DISPLAYER, DISPLAYERS_PROVIDER> :
    MonoBehaviour,
    IEnumerable<ITEM>,
    IItemsList<ITEM, EVENT, DISPLAYER>
    where EVENT : UnityEvent<ITEM>, new()
    where ITEMS_PROVIDER : ItemsProvider<ITEM>
    where DISPLAYER : ItemDisplayer<ITEM, EVENT>
    where DISPLAYERS_PROVIDER : ItemDisplayersProvider<ITEM, EVENT, DISPLAYER>
{
    /// <summary>
    /// Counts the displayers built, not the provider's items.
    /// </summary>
    public int Length
    {
        get
        {
            return displayers.Count;
        }
    }
    public IEnumerable<DISPLAYER> Displayers
    {
        get
        {
            return displayers;
        }
    }
    public IEnumerable<ITEM> DisplayedItems
    {
        get
        {
            return this;
        }
    }

    /// <summary>
    /// Lets the list act as a change notifier: anyone listening to onRefresh hears it.
    /// </summary>
    public UnityEvent ValueChangeEvent
    {
        get
        {
            return onRefresh;
        }
    }

    [Header("Items")]
    public ITEMS_PROVIDER itemsProvider;

    [Header("Displayers")]
    public DISPLAYERS_PROVIDER displayersProvider;
    public DISPLAYER defaultDisplayer;

    [Header("Display")]
    public Transform container;

    private bool refreshing = false;

    public int maxLength = 50;

    [Header("Events")]
    public UnityEvent onRefresh = new UnityEvent();

    #region PublicFunctions
    public IEnumerator<ITEM> GetEnumerator()
    {
        for (int i = 0; i < displayers.Count; i++)
        {
            yield return displayers[i].Item;
        }
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
    #endregion PublicFunctions
    #region ProtectedFunctions
    protected List<DISPLAYER> displayers = new List<DISPLAYER>();

    #region ToOverride
    /// <summary>
    /// Without an assigned container, this object's transform is used.
    /// </summary>
    protected virtual void Awake()
    {
        if (container == null)
        {
            container = transform;
        }
    }
    /// <summary>
    /// Refresh runs once on every enable, whether or not a provider is set.
    /// </summary>
    protected virtual void OnEnable()
    {
        if (itemsProvider != null)
        {
            itemsProvider.onRefresh.AddListener(Refresh);
        }

        Refresh();
    }
    protected virtual void OnDisable()
    {
        if (itemsProvider != null)
        {
            itemsProvider.onRefresh.RemoveListener(Refresh);
        }

        // Destroying the displayers while disabled means the next OnEnable rebuilds them from the
        // provider.
        Clear();
    }
    #endregion ToOverride

    /// <summary>
    /// Null entries are skipped, which covers displayers already destroyed elsewhere.
    /// Object.Destroy completes at the end of the frame, but the list is emptied at once.
    /// </summary>
    protected virtual void Clear()
    {
        foreach (var displayer in displayers)
        {
            if (displayer != null)
            {
                Object.Destroy(displayer.gameObject);
            }
        }

        displayers.Clear();
    }
    #endregion ProtectedFunctions
}
