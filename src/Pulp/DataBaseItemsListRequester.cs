/*
 * Base component that fetches a list of entities by key from a DataBase and raises onRequestDone
 * with them in the requested order. Request stores a pending key array and marks the component
 * dirty. Refresh starts a batch only when none is in flight. When a batch returns, OnRequestDone
 * either marks the component dirty again so a newer pending request is sent, or builds the list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Pulp
{
    public abstract class DataBaseItemsListRequester<KEY, ENTITY, ENTITIES_LIST, ENTITIES_LIST_EVENT> : MonoBehaviour, IRefreshable where ENTITIES_LIST : IList<ENTITY>, new() where ENTITIES_LIST_EVENT : UnityEvent<ENTITIES_LIST>, new()
    {
        [SerializeField]
        [Header("Database (Set 'None' to use the default one)")]
        private DataBase database;
        public DataBase DB { get { return (database != null) ? database : DataBase.Default; } }

        [Header("Events")]
        public ENTITIES_LIST_EVENT onRequestDone = new ENTITIES_LIST_EVENT();

        private KEY[] requestedKeys;
        private KEY[] pendingRequest;

        public abstract KEY GetKey(ENTITY entity);

        /// <summary>
        /// A null argument becomes an empty array, which Refresh still sends and which completes
        /// with an empty list.
        /// </summary>
        public void Request(IEnumerable<KEY> ids)
        {
            this.pendingRequest = ids != null ? CollectionUtils.ToArray(ids) : new KEY[0];

            if (this.pendingRequest.Equals(this.requestedKeys))
            {
                this.pendingRequest = null;
            }
            else
            {
                this.SetDirty();
            }
        }

        public RefreshTime RefreshTime
        {
            get { return RefreshTime.Update; }
        }

        public void Refresh()
        {
            if (this.requestedKeys == null && this.pendingRequest != null)
            {
                this.requestedKeys = this.pendingRequest;
                this.pendingRequest = null;
                DB.RequestMulti<ENTITY>(this.requestedKeys, OnRequestDone);
            }
        }

        private void OnRequestDone(List<ENTITY> results, IList<IDataBaseRequestError> errors)
        {
            KEY[] request = this.requestedKeys;
            this.requestedKeys = null;

            for (int i = errors.Count - 1; i >= 0; --i)
            {
                Debug.LogError("[" + GetType().Name + "] Cannot get " + errors[i].EntityType.Name + " " + errors[i].Key + " : " + errors[i].Error);
            }

            // Results of a batch that was superseded while in flight are dropped in favour of the
            // pending keys.
            if (pendingRequest != null)
            {
                this.SetDirty();
            }
            else
            {
                // Entities are indexed by GetKey so the list follows the request order, not the
                // answer order. For example, requesting keys [3, 2, 3] when only 3 is found gives
                // [e3, e3]: the failed 2 is skipped and the duplicate 3 is repeated.
                Dictionary<KEY, ENTITY> resultsKeys = new Dictionary<KEY, ENTITY>();
                for (int i = results.Count - 1; i >= 0; --i)
                {
                    ENTITY entity = results[i];
                    resultsKeys[GetKey(entity)] = entity;
                }

                ENTITIES_LIST list = new ENTITIES_LIST();
                int n = request.Length;
                for (int i = 0; i < n; ++i)
                {
                    ENTITY entity;
                    if (resultsKeys.TryGetValue(request[i], out entity))
                    {
                        list.Add(entity);
                    }
                }

                onRequestDone.Invoke(list);
            }
        }
    }
}
