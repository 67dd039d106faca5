/*
 * UnityEvent type that carries a BaseRequest, used by RequestExecutor for request start and end.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public class RequestEvent : UnityEvent<BaseRequest>
{

}
