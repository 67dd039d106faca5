/*
 * Serves entities of one type by pairing a storage, which holds loaded items, with a provider,
 * which loads missing ones. When the storage can answer a request, the callback runs at once;
 * otherwise it waits in pendingRequests under its key while the provider loads it. Provider
 * results are written into the storage, and the storage's onItemSet event is what releases waiting
 * callbacks, so values set through Put satisfy them too; provider errors release them with OnError
 * instead. Listeners are attached in Awake and removed in OnDestroy, so they last the object's
 * whole lifetime.
 */
using System;
using UnityEngine;

namespace Pulp
{
	public class DataBaseEntityCollection : MonoBehaviour
	{
		[SerializeField]
		private DataBaseEntityProvider provider;

		[SerializeField]
		private DataBaseEntityStorage storage;

		private DataBaseEntityProvider registeredProvider;

		private DataBaseEntityStorage registeredStorage;

		private DataBaseRequestHandler providerRequestsHandler;

		private PooledBetterListsDictionary<object, IDataBaseRequestHandler> pendingRequests = new PooledBetterListsDictionary<object, IDataBaseRequestHandler>();

		public Type KeyType
		{
			get
			{
				// Needs a provider set; both type properties read through it.
				return this.provider.KeyType;
			}
		}

		public Type EntityType
		{
			get
			{
				return this.provider.EntityType;
			}
		}

		public DataBaseEntityProvider Provider
		{
			get
			{
				return this.provider;
			}
		}

		public DataBaseEntityStorage Storage
		{
			get
			{
				return this.storage;
			}
		}

		public void Put(object key, object value)
		{
			this.storage.Set(key, value);
		}

		public void Request(object key, IDataBaseRequestHandler callback)
		{
			object result;
			if (this.storage.TryGet(key, out result))
			{
				callback.OnSuccess(new DataBaseRequestResult(this.EntityType, key, result));
			}
			else
			{
				// Several requests for one key each queue a callback and each call
				// provider.Request again.
				this.pendingRequests.AddValue(key, callback);
				this.provider.Request(key);
			}
		}

		public bool TryGetImmediate(object key, out object value)
		{
			// Tolerates a missing storage, unlike Request, and leaves value null on any miss.
			if (this.storage != null && this.storage.TryGet(key, out value))
			{
				return true;
			}
			value = null;
			return false;
		}

		private void Awake()
		{
			this.StartListening();
		}

		private void OnDestroy()
		{
			this.StopListening();
		}

		private void StartListening()
		{
			this.StartListeningProvider();
			this.StartListeningStorage();
		}

		private void StopListening()
		{
			this.StopListeningProvider();
			this.StopListeningStorage();
		}

		private void StartListeningProvider()
		{
			if (this.provider == this.registeredProvider)
			{
				return;
			}
			this.StopListeningProvider();
			if (this.provider != null)
			{
				// Lets the provider look up instances already held in this collection's storage.
				this.provider.TryGetInstance = new DataBaseEntityProvider.TryGetInstanceMethod(this.TryGetImmediate);
				this.provider.onRequestSuccess.AddListener(new UnityEngine.Events.UnityAction<IDataBaseRequestResult>(this.HandleProviderResult));
				this.provider.onRequestError.AddListener(new UnityEngine.Events.UnityAction<IDataBaseRequestError>(this.HandleProviderError));
				this.registeredProvider = this.provider;
			}
		}

		private void StopListeningProvider()
		{
			if (this.registeredProvider != null)
			{
				this.provider.onRequestSuccess.RemoveListener(new UnityEngine.Events.UnityAction<IDataBaseRequestResult>(this.HandleProviderResult));
				this.provider.onRequestError.RemoveListener(new UnityEngine.Events.UnityAction<IDataBaseRequestError>(this.HandleProviderError));
				this.registeredProvider = null;
			}
		}

		private void StartListeningStorage()
		{
			if (this.storage == this.registeredStorage)
			{
				return;
			}
			this.StopListeningStorage();
			if (this.storage != null)
			{
				this.storage.onItemSet.AddListener(new UnityEngine.Events.UnityAction<object>(this.OnItemSetInStorage));
				this.registeredStorage = this.storage;
			}
		}

		private void StopListeningStorage()
		{
			if (this.registeredStorage != null)
			{
				this.registeredStorage.onItemSet.RemoveListener(new UnityEngine.Events.UnityAction<object>(this.OnItemSetInStorage));
				this.registeredStorage = null;
			}
		}

		private void HandleProviderResult(IDataBaseRequestResult result)
		{
			// Writing to storage triggers OnItemSetInStorage, which answers the queued callbacks;
			// this method calls none of them itself.
			this.storage.Set(result.Key, result.Value);
		}

		private void HandleProviderError(IDataBaseRequestError error)
		{
			// PopValues takes every callback queued for the key, so each is answered once; when it
			// gives null, nothing is called.
			IDataBaseRequestHandler[] array = this.pendingRequests.PopValues(error.Key);
			if (array != null)
			{
				int num = array.Length;
				for (int i = 0; i < num; i++)
				{
					array[i].OnError(error);
				}
			}
		}

		private void OnItemSetInStorage(object key)
		{
			object obj;
			IDataBaseRequestHandler[] array = this.pendingRequests.PopValues(key);
			if (array != null && this.storage.TryGet(key, out obj))
			{
				if (this.provider != null)
				{
					// The item has arrived, so any load still running for the key is cancelled.
					this.provider.CancelRequest(key);
				}
				// One result object is shared by all waiting callbacks.
				DataBaseRequestResult result = new DataBaseRequestResult(this.EntityType, key, obj);
				int num = array.Length;
				for (int i = 0; i < num; i++)
				{
					array[i].OnSuccess(result);
				}
			}
		}
	}
}
