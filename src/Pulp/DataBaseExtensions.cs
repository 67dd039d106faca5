/*
 * Adds batch lookups and JSON updates to DataBase. Each of the three RequestMulti overloads wraps
 * its keys or item requests in a DataBaseMultiRequest, subscribes the caller's callback to that
 * request's onDone event and executes it against the database. The callback then runs once, after
 * every distinct item has either succeeded or failed. TryUpdateFromJson writes one serialized item
 * into the storage of the collection for its entity type, and reuses the instance already stored
 * under the key when there is one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Pulp
{
    public static class DataBaseExtensions
    {
        public static void RequestMulti(this DataBase db, IEnumerable<DataBaseItemRequest> requestedItems, Action<IList<IDataBaseRequestResult>, IList<IDataBaseRequestError>> callback)
        {
            var request = new DataBaseMultiRequest(requestedItems);
            request.onDone.AddListener(callback);
            request.Execute(db);
        }

        public static void RequestMulti<T>(this DataBase db, IEnumerable requestedKeys, Action<IList<IDataBaseRequestResult>, IList<IDataBaseRequestError>> callback)
        {
            var request = new DataBaseMultiRequest(ToItemRequests(typeof(T), requestedKeys));
            request.onDone.AddListener(callback);
            request.Execute(db);
        }

        /// <summary>
        /// The done handler casts each result value to T and adds it to the list, walking results
        /// from the end, so entities come out in reverse order of results. A value of any other
        /// type throws InvalidCastException inside the handler.
        /// </summary>
        public static void RequestMulti<T>(this DataBase db, IEnumerable requestedKeys, Action<List<T>, IList<IDataBaseRequestError>> callback)
        {
            var request = new DataBaseMultiRequest(ToItemRequests(typeof(T), requestedKeys));
            request.onDone.AddListener((results, errors) =>
            {
                var entities = new List<T>(results.Count);
                for (int i = results.Count - 1; i >= 0; --i)
                {
                    entities.Add((T)results[i].Value);
                }
                callback(entities, errors);
            });
            request.Execute(db);
        }

        /// <summary>
        /// This is a lazy iterator: keys are read only when the DataBaseMultiRequest constructor
        /// walks it, and each key is paired with the same entity type. The finally block disposes
        /// the key enumerator when it is IDisposable, because the non-generic IEnumerator does not
        /// inherit that interface. It also runs when enumeration stops early.
        /// </summary>
        private static IEnumerator<DataBaseItemRequest> ToItemRequests(Type type, IEnumerable keys)
        {
            var enumerator = keys.GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    object key = enumerator.Current;
                    yield return new DataBaseItemRequest(type, key);
                }
            }
            finally
            {
                var disposable = enumerator as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
        }

        private const string TryUpdateFromJsonLogHeader = "TryUpdateFromJson";
        /// <summary>
        /// Resolves the item's type name through getEntityType and forwards to the typed overload.
        /// An unknown name logs an error and returns false without touching the database.
        /// </summary>
        public static bool TryUpdateFromJson(this DataBase db, JsonSerializedDatabaseItem item, Func<string, Type> getEntityType)
        {
            Type entityType = getEntityType(item.type);
            if (entityType == null)
            {
                Debug.LogErrorFormat("[{0}] Unkown type '{1}'", TryUpdateFromJsonLogHeader, item.type);
                return false;
            }

            return TryUpdateFromJson(db, entityType, item.key, item.value);
        }

        /// <summary>
        /// Returns false with a logged error when the type has no collection, the collection has no
        /// storage, or the key text does not parse to the collection's key type. Otherwise it
        /// stores the value and returns true. Exceptions thrown by the JSON parsing itself are not
        /// caught here.
        /// </summary>
        public static bool TryUpdateFromJson(this DataBase db, Type entityType, string jsonKey, string jsonValue)
        {
            DataBaseEntityCollection collection = db.GetCollection(entityType);
            if (collection == null)
            {
                Debug.LogErrorFormat("[{0}] No collection found for type '{1}'", TryUpdateFromJsonLogHeader, entityType.Name);
                return false;
            }
            DataBaseEntityStorage storage = collection != null ? collection.Storage : null;
            if (storage == null)
            {
                Debug.LogErrorFormat("[{0}] The collection '{1}' for entity type '{2}' has no storage", TryUpdateFromJsonLogHeader, collection.name, entityType.Name);
                return false;
            }
            object key = JsonUtils.FromJson(jsonKey, collection.KeyType);
            if (key == null)
            {
                Debug.LogErrorFormat("[{0}] Cannot parse key '{1}' for entity type '{2}'", TryUpdateFromJsonLogHeader, jsonKey, entityType.Name);
                return false;
            }

            object value;
            // An entity already stored under the key is updated in place, so every holder of that
            // instance sees the new fields, and its change event is raised. Fields absent from
            // jsonValue keep their old values.
            if (storage.TryGet(key, out value))
            {
                JsonUtility.FromJsonOverwrite(jsonValue, value);
                var notifier = value as IValueChangeNotifier;
                if (notifier != null)
                {
                    notifier.ValueChangeEvent.Invoke();
                }
            }
            else
            {
                value = JsonUtils.FromJson(jsonValue, entityType);
            }
            // Runs on both branches, so an update stores the same instance again.
            storage.Set(key, value);
            return true;
        }
    }
}
