/*
 * Finds every DataBaseEntityCollection among its children and indexes them by entity type, then
 * routes typed requests and immediate lookups to the collection for that type. A request for a
 * type with no collection fails at once through the callback's OnError rather than throwing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Pulp
{
	public class DataBase : DefaultableBehaviour<DataBase>
	{
		public const string COLLECTION_NOT_FOUND_ERROR = "COLLECTION_NOT_FOUND";

		private Dictionary<Type, DataBaseEntityCollection> entityCollections = new Dictionary<Type, DataBaseEntityCollection>();

		private void Start()
		{
			this.Init();
		}

		private void OnEnable()
		{
			this.Init();
		}

		private void Init()
		{
			// Init runs from both Start and OnEnable; clearing first lets each run rebuild the
			// index instead of adding to it.
			this.entityCollections.Clear();
			DataBaseEntityCollection[] componentsInChildren = base.GetComponentsInChildren<DataBaseEntityCollection>();
			for (int i = componentsInChildren.Length - 1; i >= 0; i--)
			{
				// Each child must report a different EntityType: Dictionary.Add throws
				// ArgumentException on a duplicate key.
				this.entityCollections.Add(componentsInChildren[i].EntityType, componentsInChildren[i]);
			}
		}

		public DataBaseEntityCollection GetCollection<TYPE>()
		{
			return this.GetCollection(typeof(TYPE));
		}

		public DataBaseEntityCollection GetCollection(Type entityType)
		{
			DataBaseEntityCollection result;
			// Unknown types give null, not an exception.
			return (!this.entityCollections.TryGetValue(entityType, out result)) ? null : result;
		}

		public void Request<TYPE>(object key, DataBaseRequestSuccessHandler<TYPE> onSuccess, DataBaseRequestErrorHandler onError)
		{
			this.Request(typeof(TYPE), key, new DataBaseRequestHandler<TYPE>(onSuccess, onError));
		}

		public void Request<TYPE>(object key, IDataBaseRequestHandler<TYPE> callback)
		{
			this.Request(typeof(TYPE), key, (IDataBaseRequestHandler)callback);
		}

		public void Request(Type entityType, object key, DataBaseRequestSuccessHandler onSuccess, DataBaseRequestErrorHandler onError)
		{
			this.Request(entityType, key, new DataBaseRequestHandler(onSuccess, onError));
		}

		public void Request(Type entityType, object key, IDataBaseRequestHandler callback)
		{
			DataBaseEntityCollection collection = this.GetCollection(entityType);
			if (collection != null)
			{
				collection.Request(key, callback);
			}
			else
			{
				// Reported synchronously, before Request returns.
				callback.OnError(new DataBaseRequestError(entityType, key, "COLLECTION_NOT_FOUND"));
			}
		}

		public bool TryGetImmediate<TYPE>(object key, out TYPE value)
		{
			object obj;
			bool result = this.TryGetImmediate(typeof(TYPE), key, out obj);
			// A null result becomes default(TYPE), so a miss gives 0 for int and null for classes;
			// any other value must already be a TYPE, or the cast throws InvalidCastException.
			value = (obj == null) ? default(TYPE) : (TYPE)obj;
			return result;
		}

		public bool TryGetImmediate(Type entityType, object key, out object value)
		{
			DataBaseEntityCollection collection = this.GetCollection(entityType);
			if (collection != null)
			{
				return collection.TryGetImmediate(key, out value);
			}
			value = TypeUtils.Default(entityType);
			return false;
		}
	}
}
