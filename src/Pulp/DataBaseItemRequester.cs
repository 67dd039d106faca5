/*
 * Base component that fetches a single entity by key from a DataBase and reports it through
 * UnityEvents. Request validates the key, stores it as pending and marks the component dirty.
 * Refresh, run at Update time, then promotes the pending key to the in-flight one and asks the
 * database. An answer is delivered only while its key still matches the in-flight key, so replies
 * to superseded requests are dropped. An invalid key cancels any in-flight result and raises
 * onSuccess with the default entity.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Pulp
{
    public abstract class DataBaseItemRequester<KEY, ENTITY, ENTITY_EVENT> : MonoBehaviour, IRefreshable where ENTITY_EVENT : UnityEvent<ENTITY>, new()
    {
        [SerializeField]
        [Header("Database (Set 'None' to use the default one)")]
        private DataBase database;
        public DataBase DB { get { return (database != null) ? database : DataBase.Default; } }

        [Header("Events")]
        public ENTITY_EVENT onSuccess = new ENTITY_EVENT();
        public StringEvent onError = new StringEvent();

        private bool initialized;

        private KeyRef requestedKey;
        private KeyRef pendingRequest;

        private void Awake()
        {
            Initizalize();
        }

        /// <summary>
        /// Called from both Awake and Request, because Request can arrive before Awake; the flag
        /// makes the reset happen only once.
        /// </summary>
        private void Initizalize()
        {
            if (!initialized)
            {
                requestedKey.SetNull();
                pendingRequest.SetNull();
                initialized = true;
            }
        }

        public abstract bool IsValidKey(KEY key);

        public void Request(KEY key)
        {
            Initizalize();
            if (IsValidKey(key))
            {
                pendingRequest.Value = key;
            }
            else
            {
                pendingRequest.SetNull();
            }
            if (pendingRequest.HasValue)
            {
                // A key equal to the one already in flight is discarded. After an answer clears
                // the in-flight key, the same key triggers a fresh request.
                if (requestedKey.HasValue && Equals(pendingRequest.Value, requestedKey.Value))
                {
                    pendingRequest.SetNull();
                }
                else
                {
                    this.SetDirty();
                }
            }
            else
            {
                requestedKey.SetNull();
                onSuccess.Invoke(default(ENTITY));
            }
        }

        public RefreshTime RefreshTime
        {
            get { return RefreshTime.Update; }
        }

        public void Refresh()
        {
            if (!pendingRequest.HasValue)
            {
                return;
            }
            // Copies the struct, so the key survives in requestedKey while pendingRequest is
            // cleared.
            requestedKey = pendingRequest;
            pendingRequest.SetNull();
            if (requestedKey.HasValue)
            {
                DB.Request<ENTITY>(requestedKey.Value, OnRequestSuccess, OnRequestError);
            }
        }

        private bool Equals(KEY k1, KEY k2)
        {
            return EqualityComparer<KEY>.Default.Equals(k1, k2);
        }

        /// <summary>
        /// The cast to KEY throws if the database reports a key of another type. requestedKey is
        /// cleared before onSuccess fires, so a handler that calls Request with the same key starts
        /// a new fetch.
        /// </summary>
        private void OnRequestSuccess(IDataBaseRequestResult<ENTITY> result)
        {
            if (requestedKey.HasValue && Equals(requestedKey.Value, (KEY)result.Key))
            {
                requestedKey.SetNull();
                onSuccess.Invoke(result.Value);
            }
        }

        private void OnRequestError(IDataBaseRequestError error)
        {
            if (requestedKey.HasValue && Equals(requestedKey.Value, (KEY)error.Key))
            {
                Debug.LogError("[" + GetType().Name + "] Cannot get " + error.EntityType.Name + " " + error.Key + " : " + error.Error + " (" + this.name + ")", this);
                requestedKey.SetNull();
                onError.Invoke(error.Error);
            }
        }

        /// <summary>
        /// Optional key holder. For value-type keys the boxed value is never null, so assigning any
        /// value, including zero, sets HasValue; only a null reference key clears it.
        /// </summary>
        private struct KeyRef
        {
            private bool hasValue;
            private KEY value;

            public bool HasValue
            {
                get { return hasValue; }
            }

            public KEY Value
            {
                get { return hasValue ? value : default(KEY); }
                set
                {
                    hasValue = !ReferenceEquals(value, null);
                    this.value = value;
                }
            }

            public void SetNull()
            {
                hasValue = false;
                value = default(KEY);
            }
        }
    }
}
