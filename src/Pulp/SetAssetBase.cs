/*
 * A non-generic base for set assets. It exposes Count, IsEmpty and non-generic enumeration, and it
 * batches change notifications. AskForRefresh only passes the asset to
 * RefreshablesRefresherUtils.SetDirty, with refreshTime, LateUpdate by default, exposed for that
 * purpose. Refresh then invokes onRefresh, the same event that ValueChangeEvent returns.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Pulp
{
    public abstract class SetAssetBase : BetterScriptableObject, IEnumerable, IValueChangeNotifier, IRefreshable
    {
        [Header("Refresh")]
        [SerializeField] RefreshTime refreshTime = RefreshTime.LateUpdate;

        public UnityEvent onRefresh = new UnityEvent();

        public abstract int Count { get; }
        public bool IsEmpty { get { return Count == 0; } }
        public RefreshTime RefreshTime { get { return refreshTime; } }

        public UnityEvent ValueChangeEvent { get { return onRefresh; } }

        /// <summary>
        /// The explicit implementation forwards to the subclass, which lets the generic SetAsset
        /// supply its typed enumerator.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumeratorInternal(); }
        
        protected abstract IEnumerator GetEnumeratorInternal();

        public void AskForRefresh()
        {
            RefreshablesRefresherUtils.SetDirty(this);
        }

        public void Refresh()
        {
            onRefresh.Invoke();
        }

    }
}
