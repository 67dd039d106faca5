/*
 * Serializable UnityEvent that carries a RaycastHit, so hit listeners can be wired up in the
 * inspector.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public class RaycastHitEvent : UnityEvent<RaycastHit>
{
}
