/*
 * Watches a WebRequestExecutor and, for each finished DataBaseUpdateWebRequest that succeeded,
 * applies its items to the DataBase through DataBaseExtensions.TryUpdateFromJson. Item types are
 * resolved by name, first through the optional TypeNamesProvider, then through SerializableType.
 * Subscription follows OnEnable and OnDisable, and registeredTarget tracks the executor that holds
 * the listener.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace Pulp
{
	public class DataBaseUpdatesWebRequestListener : MonoBehaviour
	{
		[Header("Parameters")]
		[SerializeField]
		private WebRequestExecutor executor;

		[SerializeField]
		private DataBase dataBase;

		[SerializeField]
		private TypeNamesProvider typesDefinition;

		private WebRequestExecutor registeredTarget;

		[Header("Events")]
		public DataBaseUpdateWebRequestEvent onRequestHandled = new DataBaseUpdateWebRequestEvent();

		public WebRequestExecutor Target
		{
			get
			{
				return this.executor;
			}
			set
			{
				if (value != this.executor)
				{
					this.executor = value;
					if (base.isActiveAndEnabled)
					{
						this.StartListening();
					}
				}
			}
		}

		private void OnValidate()
		{
		}

		private void OnEnable()
		{
			this.StartListening();
		}

		private void OnDisable()
		{
			this.StopListening();
		}

		private void StartListening()
		{
			// Always detaches first, even from the same executor, so calling this again never adds
			// a second listener.
			this.StopListening();
			if (this.executor != null)
			{
				this.executor.onRequestDone.AddListener(new UnityAction<WebRequest>(this.HandleRequest));
				this.registeredTarget = this.executor;
			}
		}

		private void StopListening()
		{
			if (this.registeredTarget != null)
			{
				this.registeredTarget.onRequestDone.RemoveListener(new UnityAction<WebRequest>(this.HandleRequest));
				this.registeredTarget = null;
			}
		}

		private Type GetEntityType(string name)
		{
			Type result;
			if (this.typesDefinition != null && this.typesDefinition.TryGetType(name, out result))
			{
				return result;
			}
			// Fallback when no provider is set or it does not know the name.
			return SerializableType.GetType(name);
		}

		public void HandleRequest(WebRequest request)
		{
			if (this.dataBase == null)
			{
				return;
			}
			DataBaseUpdateWebRequest dataBaseUpdateWebRequest = request as DataBaseUpdateWebRequest;
			// Other request types and failed requests are ignored.
			if (dataBaseUpdateWebRequest == null || !dataBaseUpdateWebRequest.IsSuccess)
			{
				return;
			}
			JsonSerializedDatabaseItem[] responseItems = dataBaseUpdateWebRequest.ResponseItems;
			// Responses without items return before onRequestHandled, so that event fires only
			// when at least one item was passed to TryUpdateFromJson.
			if (responseItems == null || responseItems.Length == 0)
			{
				return;
			}
			int num = responseItems.Length;
			for (int i = 0; i < num; i++)
			{
				DataBaseExtensions.TryUpdateFromJson(this.dataBase, responseItems[i], new Func<string, Type>(this.GetEntityType));
			}
			this.onRequestHandled.Invoke(dataBaseUpdateWebRequest);
		}
	}
}
