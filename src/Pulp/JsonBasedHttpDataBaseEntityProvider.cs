/*
 * Entity provider that batches key requests into HTTP calls and turns the JSON answers into
 * entities. Request queues a key in newRequests unless it is already awaited, then marks the
 * component dirty. Refresh, at LateUpdate, moves every queued key into pendingRequests and into a
 * pooled list, and sends them in one request as a JSON array in a single form field. OnRequestDone
 * matches each success or error in the reply against pendingRequests and raises onRequestSuccess
 * or onRequestError. Keys no longer pending, for instance after CancelRequest, get no success
 * event. The key list goes back to the pool afterwards.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Pulp
{
    public class JsonBasedHttpDataBaseEntityProvider : DataBaseEntityProvider, IRefreshable
    {
        [SerializeField] [Header("Types")] public SerializableType entityType;
        public SerializableType keyType = new SerializableType(typeof(ulong));
        public CompositePath url;

        [SerializeField]
        [Header("Requests Executor (Set 'None' to use the default one)")]
        public WebRequestExecutor requestExecutor;

        [SerializeField]
        [Header("Request")]
        public HttpMethod method = HttpMethod.Post;
        public string keysFieldName = "keys";
        public bool allowMultipleKeys = true;

        /// <summary>
        /// Pool of emptied key lists, refilled by FreeKeysList after each reply.
        /// </summary>
        private LinkedQueue<BetterList<object>> keysListPool = new LinkedQueue<BetterList<object>>();

        /// <summary>
        /// Holds the keys queued since the last Refresh, and the keys already sent that still await
        /// a reply.
        /// </summary>
        private HashSet<object> newRequests = new HashSet<object>();
        private HashSet<object> pendingRequests = new HashSet<object>();

        public override Type KeyType
        {
            get { return keyType.Type; }
        }

        public override Type EntityType
        {
            get { return entityType.Type; }
        }

        public override void Request(object key)
        {
            // A key already sent is not queued again, and HashSet.Add refuses duplicates, so only
            // a newly queued key sets the dirty mark.
            if (!pendingRequests.Contains(key))
            {
                if (newRequests.Add(key))
                {
                    this.SetDirty();
                }
            }
        }

        /// <summary>
        /// Removing the key from both sets means a later reply for it is ignored by HandleResult
        /// and logged by HandleError.
        /// </summary>
        public override void CancelRequest(object key)
        {
            pendingRequests.Remove(key);
            newRequests.Remove(key);
        }

        public RefreshTime RefreshTime
        {
            get { return RefreshTime.LateUpdate; }
        }

        public void Refresh()
        {
            if (newRequests.Count == 0)
            {
                return;
            }

            // Without any executor, the queued keys stay in newRequests and nothing is sent.
            WebRequestExecutor executor = requestExecutor != null ? requestExecutor : WebRequestExecutor.Default;
            if (executor == null)
            {
                return;
            }

            BetterList<object> requestingKeys = AllocKeysList(newRequests.Count);
            foreach (object k in newRequests)
            {
                requestingKeys.Add(k);
                pendingRequests.Add(k);
            }
            newRequests.Clear();

            var request = new ItemsRequest(method, (string)url, keysFieldName, requestingKeys);
            request.onDone.AddListener(OnRequestDone);

            executor.Execute(request);
        }

        /// <summary>
        /// Only newly created lists get this size, which is at least 4: 10 keys give capacity 10,
        /// and 2 keys give 4. A pooled list is reused as it is.
        /// </summary>
        private BetterList<object> AllocKeysList(int minSize)
        {
            return AllocList(keysListPool, Mathf.Max(4, minSize));
        }

        private void FreeKeysList(BetterList<object> keysList)
        {
            FreeList(keysListPool, keysList);
        }

        private BetterList<T> AllocList<T>(LinkedQueue<BetterList<T>> pool, int defaultSize)
        {
            BetterList<T> list;
            if (!pool.Dequeue(out list))
            {
                list = new BetterList<T>(defaultSize);
            }
            return list;
        }

        /// <summary>
        /// Clears the list before pooling, so a reused list starts empty.
        /// </summary>
        private void FreeList<T>(LinkedQueue<BetterList<T>> pool, BetterList<T> list)
        {
            list.Clear();
            pool.Enqueue(list);
        }


        [Serializable]
        private class Response
        {
            public JsonSerializedDatabaseItem[] success;
            public ItemError[] error;
        }

        private class ItemsRequest : WebRequest<Response>
        {
            public BetterList<object> keys;

            public ItemsRequest(HttpMethod method, string url, string keysParameter, BetterList<object> keys)
            {
                this.keys = keys;
                this.Method = method;
                this.Url = url;
                string keysJsonArray = JsonUtils.ToJsonArray(keys, false);
                this.SetFormField(keysParameter, keysJsonArray);
            }

            /// <summary>
            /// JsonUtility fills Response's success and error arrays by matching field names.
            /// </summary>
            protected override Response CreateResponse()
            {
                return JsonUtility.FromJson<Response>(this.ResponseString);
            }
        }

        [Serializable]
        private struct ItemError
        {
            public string type;
            public string key;
            public string error;
        }

        private void OnRequestDone(WebRequest wr)
        {
            Type ktype = KeyType;
            Type etype = EntityType;

            ItemsRequest request = (ItemsRequest) wr;

            BetterList<object> keys = request.keys;

            // On a transport error, or a reply without a JSON body, every key of the batch fails
            // with the same serialized error text.
            if (request.IsError || request.Response == null)
            {
                string fullError = new WebRequestError(request).ToJson();
                for (int i = keys.Count - 1; i >= 0; --i)
                {
                    HandleError(etype, keys[i], fullError);
                }
            }
            else
            {
                Response response = request.Response;
                JsonSerializedDatabaseItem[] successes = response.success;
                ItemError[] errors = response.error;
                for (int i = successes.Length - 1; i >= 0; --i)
                {
                    HandleResult(ktype, etype, successes[i]);
                }
                for (int i = errors.Length - 1; i >= 0; --i)
                {
                    HandleError(ktype, etype, errors[i]);
                }
            }

            FreeKeysList(keys);
        }

        private struct RequestData
        {
            public object key;
            public IDataBaseRequestHandler handler;

            public RequestData(object key, IDataBaseRequestHandler handler)
            {
                this.key = key;
                this.handler = handler;
            }
        }

        /// <summary>
        /// String keys are used verbatim because the raw text is not a JSON document; other key
        /// types are parsed. The parsed value must equal the object stored in pendingRequests, so
        /// keys must be requested as instances of the configured key type: a boxed long never
        /// equals a boxed ulong.
        /// </summary>
        private object ParseKey(string json)
        {
            Type ktype = keyType.Type;
            if (ktype == typeof(string))
            {
                return json;
            }
            return JsonUtils.FromJson(json, ktype);
        }

        private void HandleResult(Type keyType, Type entityType, JsonSerializedDatabaseItem result)
        {
            object key = ParseKey(result.key);

            // Only keys still awaited are answered, and removing the key makes a second answer for
            // it a no-op.
            if (!pendingRequests.Remove(key))
            {
                return;
            }

            pendingRequests.Remove(key);

            object item = null;
            try
            {
                // An instance the base provider already holds for the key is overwritten in place,
                // so existing references see the new fields.
                if (TryGetInstance(key, out item))
                {
                    JsonUtility.FromJsonOverwrite(result.value, item);
                }
                else
                {
                    item = JsonUtils.FromJson(result.value, entityType);
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                // Puts the key back so HandleError finds it pending and reports the parse failure
                // as an error for that key.
                pendingRequests.Add(key);
                HandleError(entityType, key, "Cannot parse value '" + result.value + "'");
                return;
            }

            var requestResult = new DataBaseRequestResult(entityType, key, item);
            onRequestSuccess.Invoke(requestResult);
        }

        private void HandleError(Type keyType, Type entityType, ItemError error)
        {
            object key = ParseKey(error.key);
            HandleError(entityType, key, error.error);
        }

        /// <summary>
        /// Reports an error only for a key that is still pending, and removes it, so a key gets at
        /// most one success or error event. Keys not pending are logged instead.
        /// </summary>
        private void HandleError(Type entityType, object key, string errorString)
        {
            if (!pendingRequests.Remove(key))
            {
                Debug.LogError("[" + GetType().Name + "] Cannot find request for key '" + key + "' and type '" + entityType + "' ("+keyType.Name+")", this);
                return;
            }
            var error = new DataBaseRequestError(entityType, key, errorString);
            onRequestError.Invoke(error);
        }
    }
}
