/*
 * Serializable UnityEvent that carries PointerEventData, so pointer listeners can be wired up in
 * the inspector.
 */
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

[Serializable]
public class PointerEvent : UnityEvent<PointerEventData>
{
}
