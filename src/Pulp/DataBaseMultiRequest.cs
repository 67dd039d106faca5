/*
 * Runs one database request per distinct item and gathers the answers into a results list and an
 * errors list. Execute issues every pending item with one shared handler. Each callback removes
 * its item from the pending list, and when that list empties, Done raises onDone once with both
 * lists and then drops its listeners. A request executes at most once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Pulp
{
    public class DataBaseMultiRequest
    {
        public enum Status
        {
            New = 0,
            Executing,
            Done
        }

        private Status status;

        private List<DataBaseItemRequest> pendingItems = new List<DataBaseItemRequest>();
        private List<IDataBaseRequestResult> results = new List<IDataBaseRequestResult>();
        private List<IDataBaseRequestError> errors = new List<IDataBaseRequestError>();

        public PulpEvent<IList<IDataBaseRequestResult>, IList<IDataBaseRequestError>> onDone = new PulpEvent<IList<IDataBaseRequestResult>, IList<IDataBaseRequestError>>();

        public DataBaseMultiRequest(IEnumerable<DataBaseItemRequest> requestedItems) : this(requestedItems.GetEnumerator())
        {
        }

        /// <summary>
        /// Duplicates, as judged by DataBaseItemRequest.Equals, are kept once, so a repeated item
        /// gets a single answer.
        /// </summary>
        public DataBaseMultiRequest(IEnumerator<DataBaseItemRequest> requestedItems)
        {
            while (requestedItems.MoveNext())
            {
                pendingItems.AddIfNotContained(requestedItems.Current);
            }
        }

        public void Execute(DataBase db)
        {
            if (status != Status.New)
            {
                return;
            }

            // With no items, onDone fires synchronously inside Execute with two empty lists.
            if (pendingItems.Count == 0)
            {
                Done();
                return;
            }

            status = Status.Executing;

            var h = new DataBaseRequestHandler(OnRequestSuccess, OnRequestError);
            // Iterates a copy, so callbacks that arrive while the loop runs can remove entries
            // from pendingItems without disturbing it.
            DataBaseItemRequest[] items = pendingItems.ToArray();
            for (int i = items.Length - 1; i >= 0; --i)
            {
                var request = items[i];
                db.Request(request.entityType, request.key, h);
            }
        }

        private void OnRequestSuccess(IDataBaseRequestResult result)
        {
            if (RemovePending(result.EntityType, result.Key))
            {
                results.Add(result);
            }
            if (pendingItems.Count == 0)
            {
                Done();
            }
        }

        private void OnRequestError(IDataBaseRequestError error)
        {
            if (RemovePending(error.EntityType, error.Key))
            {
                errors.Add(error);
            }
            if (pendingItems.Count == 0)
            {
                Done();
            }
        }

        /// <summary>
        /// An answer for an item that is not pending, such as a second answer for the same item, is
        /// logged and not recorded; the caller still checks for completion.
        /// </summary>
        private bool RemovePending(Type type, object key)
        {
            var requested = new DataBaseItemRequest(type, key);
            if (!pendingItems.Remove(requested))
            {
                Debug.LogWarningFormat("{0} Cannot remove pending item request : type='{1}', key='{2}'", GetType().Name, type.Name, JsonUtils.ToJson(key, false));
                return false;
            }
            return true;
        }

        private void Done()
        {
            if (status != Status.Done)
            {
                status = Status.Done;
                onDone.Invoke(results, errors);
                onDone.RemoveAllListeners();
            }
        }
    }
}
