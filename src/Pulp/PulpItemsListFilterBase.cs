/*
 * ItemsListFilterBase gives filters an Apply switch, LateUpdate refresh timing, and
 * onParametersChanged as their change event. ItemsListFilter stores a source array through
 * SetItems, which marks it dirty. Refresh then either runs the subclass's Filter, whose callback
 * may arrive later, or passes the source through unfiltered, and delivers the list by onRefresh. A
 * Filter result is dropped if the source was replaced after that call started.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Pulp
{
    public abstract class ItemsListFilterBase : MonoBehaviour, IRefreshable, IValueChangeNotifier
    {
        public virtual RefreshTime RefreshTime
        {
            get
            {
                return RefreshTime.LateUpdate;
            }
        }

        /// <summary>
        /// Raised at the start of every Refresh, so a notifier listener reacts on each refresh, not
        /// only on parameter edits.
        /// </summary>
        public UnityEvent ValueChangeEvent
        {
            get
            {
                return onParametersChanged;
            }
        }

        public abstract void Refresh(); // from IRefreshable

        [Header("Common Filter Parameters")]
        [SerializeField]
        private bool apply = true;
        public bool Apply
        {
            get
            {
                return apply;
            }
            set
            {
                if(value != apply)
                {
                    apply = value;
                    // Marks dirty only on a real change.
                    RefreshablesRefresherUtils.SetDirty(this);
                }
            }
        }

        [Header("Common Filter Events")]
        [SerializeField]
        [HideInInspector]
        public UnityEvent onParametersChanged = new UnityEvent();
    }
    public abstract class ItemsListFilter<ITEM, LIST, LIST_EVENT> : ItemsListFilterBase
        where LIST : IList<ITEM>, new()
        where LIST_EVENT : UnityEvent<LIST>, new()
    {
        [SerializeField]
        [HideInInspector]
        public LIST_EVENT onRefresh = new LIST_EVENT();

        private ITEM[] source = null;

        public void SetItems(ICollection<ITEM> items)
        {
            // A null collection clears the source, and Refresh then sends an empty LIST.
            source = items != null ?
                items.ToArray() :
                null;

            RefreshablesRefresherUtils.SetDirty(this);
        }

        public override void Refresh() // from ItemsListFilterBase
        {
            onParametersChanged.Invoke();

            if (Apply && source != null)
            {
                var items = source;
                Filter(
                    items,
                    (result) =>
                    {
                        // Reference check: if SetItems replaced source before the callback ran,
                        // this stale result is not sent.
                        if (items == source)
                        {
                            onRefresh.Invoke(result);
                        }
                    }
                    );
            }
            else
            {
                onRefresh.Invoke(ToList(source));
            }
        }
        /// <summary>
        /// Null gives an empty list.
        /// </summary>
        protected LIST ToList(ITEM[] items)
        {
            var list = new LIST();
            int count = items != null ? items.Length : 0;
            for (int i = 0; i < count; i++)
            {
                list.Add(items[i]);
            }
            return list;
        }

        public abstract void Filter(ITEM[] source, UnityAction<LIST> callback);
    }
}
