/*
 * A serializable UnityEvent that carries a BaseRequest together with a string.
 */
using UnityEngine.Events;

[System.Serializable]
public class BaseRequestResultEvent : UnityEvent<BaseRequest, string>
{
	
}
