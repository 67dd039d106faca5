using UnityEngine;
using UnityEngine.Events;

namespace Pulp
{
    public partial class ItemsListDisplayer<ITEM, EVENT, DISPLAYER> : IValueChangeNotifier
    {
        /// <summary>
        /// Replaces the displayers with one copy of the prefab under the container for each item
        /// of the window, in window order, then raises onRefresh.
        /// </summary>
        public void Refresh()
        {
            // A refresh raised from inside a refresh (e.g. by an onRefresh listener) is ignored.
            if (refreshing)
            {
                return;
            }
            refreshing = true;

            Clear();
            if (items != null && displayerPrefab != null)
            {
                int begin, end;
                GetBeginEndIndices(out begin, out end);
                int step = reversed ? -1 : 1;
                for (int i = begin; i != end; i += step)
                {
                    DISPLAYER displayer = Object.Instantiate(displayerPrefab, container);
                    displayer.Item = items[i];
                    displayers.Add(displayer);
                }
            }
            onRefresh.Invoke();

            refreshing = false;
        }
    }
}
