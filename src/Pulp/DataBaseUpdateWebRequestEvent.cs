/*
 * Serializable UnityEvent that passes along a finished database update request.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace Pulp
{
	[Serializable]
	public class DataBaseUpdateWebRequestEvent : UnityEvent<DataBaseUpdateWebRequest>
	{
	}
}
