/*
 * A generic unordered set asset. Its items live in a HashSet that is not a serialized field, so
 * they exist only in memory. Add and Remove fire onItemAdded or onItemRemoved only when the set
 * really changes, and each such change then calls AskForRefresh so that onRefresh runs later.
 * Clear, RemoveAll, RemoveWhere and RemoveDestroyedItems are all built on these steps.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using System;

namespace Pulp
{
    public abstract class SetAsset<ITEM, EVENT> : SetAssetBase, IEnumerable<ITEM>, ISerializationCallbackReceiver
        where EVENT : UnityEvent<ITEM>, new()
    {
        [Header("Item Events")]
        public EVENT onItemAdded = new EVENT();
        public EVENT onItemRemoved = new EVENT();

        HashSet<ITEM> items = new HashSet<ITEM>();

        public override int Count { get { return items.Count; } }

        protected override IEnumerator GetEnumeratorInternal() { return GetEnumerator(); }

        public IEnumerator<ITEM> GetEnumerator() { return items.GetEnumerator(); }
        
        public void OnAfterDeserialize() { }

        public void OnBeforeSerialize() { }

        /// <summary>
        /// A void wrapper that drops the bool result of Add; RemoveItem does the same for Remove.
        /// </summary>
        public void AddItem( ITEM item ) { Add(item); }
        public bool Add( ITEM item )
        {
            // HashSet.Add returns false for an item already present, so duplicates fire no event
            // and trigger no refresh.
            if ( items.Add(item) )
            {
                onItemAdded.Invoke(item);
                AskForRefresh();
                return true;
            }
            else
            {
                return false;
            }
        }

        public void RemoveItem( ITEM item ) { Remove(item); }
        public bool Remove( ITEM item )
        {
            if ( items.Remove(item) )
            {
                onItemRemoved.Invoke(item);
                AskForRefresh();
                return true;
            }
            else
            {
                return false;
            }
        }

        public bool Contains( ITEM item ) { return items.Contains(item); }

        public void Clear()
        {
            // The old set is swapped out before any events fire, so every handler sees an empty
            // set. If a handler re-adds an item still waiting to be reported, that item lands in
            // the fresh set and gets no removed event. One refresh is requested even when the set
            // was already empty.
            HashSet<ITEM> oldItems = items;
            items = new HashSet<ITEM>();

            foreach ( ITEM item in oldItems )
            {
                if ( items.Contains(item) == false )
                {
                    onItemRemoved.Invoke(item);
                }
            }

            oldItems.Clear();
            AskForRefresh();
        }

        public List<ITEM> FindAll( Predicate<ITEM> condition )
        {
            // Matches are copied to a separate list so that RemoveWhere never changes items while
            // enumerating it; the capacity is the largest possible result.
            List<ITEM> result = new List<ITEM>(items.Count);

            foreach ( ITEM item in items )
            {
                if ( condition(item) )
                {
                    result.Add(item);
                }
            }

            return result;
        }

        public void RemoveAll( IEnumerable<ITEM> itemsToRemove )
        {
            // Items that are not in the set are skipped by Remove without firing any event.
            foreach ( ITEM item in itemsToRemove )
            {
                Remove(item);
            }
        }

        public void RemoveWhere( Predicate<ITEM> condition )
        {
            RemoveAll(FindAll(condition));
        }

        public void RemoveDestroyedItems()
        {
            // Equals(null) is Unity's test for a destroyed object; == on the open type only compares references.
            RemoveWhere(item => item == null || item.Equals(null));
        }
    }
}
