/*
 * A serializable UnityEvent that carries an Npc, so listeners set up in the inspector receive it.
 */
using System;

using UnityEngine;
using UnityEngine.Events;

[Serializable] public class NpcEvent : UnityEvent<Npc> { }
