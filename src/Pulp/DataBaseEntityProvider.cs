/*
 * Base for components that load entities by key: a subclass answers Request by raising
 * onRequestSuccess or onRequestError, which the collection uses to settle queued callbacks, and
 * receives CancelRequest when the key reaches storage another way.
 */
using System;
using UnityEngine;

namespace Pulp
{
	public abstract class DataBaseEntityProvider : MonoBehaviour
	{
		public delegate bool TryGetInstanceMethod(object key, out object instance);

		[SerializeField, HideInInspector]
		public DataBaseRequestSuccessEvent onRequestSuccess = new DataBaseRequestSuccessEvent();

		[SerializeField, HideInInspector]
		public DataBaseRequestErrorEvent onRequestError = new DataBaseRequestErrorEvent();

		public abstract Type KeyType { get; }
		public abstract Type EntityType { get; }

		public abstract void Request(object key);
		public abstract void CancelRequest(object key);

		public virtual TryGetInstanceMethod TryGetInstance { get; set; }
	}
}
