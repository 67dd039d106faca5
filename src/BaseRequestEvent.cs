/*
 * A serializable UnityEvent that carries a BaseRequest, so listeners can be wired in the
 * inspector.
 */
using UnityEngine.Events;

[System.Serializable]
public class BaseRequestEvent : UnityEvent<BaseRequest>
{
	
}
