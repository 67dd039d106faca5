/*
 * Serializable UnityEvent carrying a StringPlayerPref, so it can be wired in the Inspector.
 */
using System;
using UnityEngine.Events;

namespace Pulp
{
    [Serializable]
    public class StringPlayerPrefEvent : UnityEvent<StringPlayerPref> { }
}
