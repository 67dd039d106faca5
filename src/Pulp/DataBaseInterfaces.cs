/*
 * Concrete, serializable UnityEvent types carrying request results and errors, so Unity can
 * serialize them.
 */
using System;
using UnityEngine.Events;

namespace Pulp
{
	[Serializable]
	public class DataBaseRequestSuccessEvent : UnityEvent<IDataBaseRequestResult>
	{
	}
	[Serializable]
	public class DataBaseRequestErrorEvent : UnityEvent<IDataBaseRequestError>
	{
	}
}
