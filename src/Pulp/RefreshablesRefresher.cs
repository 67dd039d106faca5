/*
 * Batches refresh requests. SetDirty records an item once and queues it by its RefreshTime for the
 * next Update, FixedUpdate or LateUpdate, or refreshes it at once for Immediate. The lazily
 * created singleton drains each queue in its matching Unity callback, and the shared allDirty set
 * keeps an item from being queued twice until it has been refreshed. The extension method lets any
 * item queue itself through Instance.
 */
using UnityEngine;
using System.Collections.Generic;
namespace Pulp
{
    public class RefreshablesRefresher : MonoBehaviour
    {
        private static RefreshablesRefresher instance;
        /// <summary>
        /// Adding the component runs Awake, which already assigns instance; the assignment here
        /// then stores the same object.
        /// </summary>
        public static RefreshablesRefresher Instance
        {
            get
            {
                if (object.ReferenceEquals(instance, null))
                {
                    instance = new GameObject("RefreshablesRefresher", typeof(DontDestroyOnLoad)).AddComponent<RefreshablesRefresher>();
                }
                return instance;
            }
        }
        private void Awake()
        {
            if (instance == null)
            {
                instance = this;
            }
        }
        /// <summary>
        /// Clears the static reference only when this object is the singleton, so destroying a
        /// second copy leaves the live one in place.
        /// </summary>
        private void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
        }

        /// <summary>
        /// Holds every item waiting in any of the three queues. Each queue has a spare list so
        /// Refresh can swap them.
        /// </summary>
        private HashSet<IRefreshable> allDirty = new HashSet<IRefreshable>();
        private BetterList<IRefreshable> dirtyUpdates = new BetterList<IRefreshable>();
        private BetterList<IRefreshable> lastDirtyUpdates = new BetterList<IRefreshable>();
        private BetterList<IRefreshable> dirtyFixedUpdates = new BetterList<IRefreshable>();
        private BetterList<IRefreshable> lastDirtyFixedUpdates = new BetterList<IRefreshable>();
        private BetterList<IRefreshable> dirtyLateUpdates = new BetterList<IRefreshable>();   
        private BetterList<IRefreshable> lastDirtyLateUpdates = new BetterList<IRefreshable>();   

        public void SetDirty(IRefreshable item)
        {
            if (item == null)
                return;
            // Add returns false for an item already waiting, so a second SetDirty before its
            // refresh does nothing.
            if (!allDirty.Add(item))
            {
                return;
            }

            switch (item.RefreshTime)
            {
                case RefreshTime.Update:
                    dirtyUpdates.Add(item);
                    break;
                case RefreshTime.FixedUpdate:
                    dirtyFixedUpdates.Add(item);
                    break;
                case RefreshTime.LateUpdate:
                    dirtyLateUpdates.Add(item);
                    break;
                // The item is still in allDirty while its Refresh runs, so a SetDirty on itself
                // from inside Refresh is ignored.
                case RefreshTime.Immediate:
                    item.Refresh();
                    allDirty.Remove(item);
                    break;
            }
        }

        private void Update()
        {
            Refresh(ref dirtyUpdates,ref lastDirtyUpdates);
        }
        private void FixedUpdate()
        {
            Refresh(ref dirtyFixedUpdates,ref lastDirtyFixedUpdates);
        }
        private void LateUpdate()
        {
            Refresh(ref dirtyLateUpdates,ref lastDirtyLateUpdates);
        }

        /// <summary>
        /// Swaps the lists first, so items marked dirty during this pass go to the now-empty
        /// current list and wait for the next call. E.g. an item that re-dirties itself in Refresh
        /// is refreshed once per frame, not in a loop. Each item leaves allDirty before its
        /// Refresh, so it can be queued again.
        /// </summary>
        private void Refresh(ref BetterList<IRefreshable> current, ref BetterList<IRefreshable> last)
        {
            BetterList<IRefreshable> temp = current;
            current = last;
            last = temp;
            int numItems = temp.Count;
            for(int i=0;i<numItems;i++)
            {
                IRefreshable ir = temp[i];
                allDirty.Remove(ir);

                if (ir == null)
                {
                    continue;
                }
                ir.Refresh();
            }
            temp.Clear();
        }
    }

    public static class RefreshablesRefresherUtils
    {
        public static void SetDirty(this IRefreshable refreshable)
        {
            RefreshablesRefresher.Instance.SetDirty(refreshable);
        }
    }
}
