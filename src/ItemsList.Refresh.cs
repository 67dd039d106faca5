using System.Collections.Generic;
using UnityEngine;

public abstract partial class ItemsList<ITEM, EVENT, ITEMS_PROVIDER, DISPLAYER, DISPLAYERS_PROVIDER>
{
    /// <summary>
    /// Replaces the displayers with one per item of the provider, up to maxLength, in the
    /// provider's order: a copy, under the container, of the prefab that the displayers provider
    /// gives for the item, or of defaultDisplayer. Then raises onRefresh.
    /// </summary>
    public virtual void Refresh()
    {
        // A refresh raised from inside a refresh (e.g. by an onRefresh listener) is ignored.
        if (refreshing)
        {
            return;
        }
        refreshing = true;

        Clear();
        List<ITEM> items = itemsProvider != null ? itemsProvider.Items : null;
        if (items != null)
        {
            for (int i = 0, count = Mathf.Min(items.Count, maxLength); i < count; i++)
            {
                DISPLAYER prefab = displayersProvider != null ? displayersProvider.GetDisplayerPrefab(items[i]) : null;
                if (prefab == null)
                {
                    prefab = defaultDisplayer;
                }
                if (prefab != null)
                {
                    DISPLAYER displayer = Object.Instantiate(prefab, container);
                    displayer.Item = items[i];
                    displayers.Add(displayer);
                }
            }
        }
        onRefresh.Invoke();

        refreshing = false;
    }
}
