/*
 * Marker PropertyAttribute that carries no data and only tags a field.
 */
using UnityEngine;

namespace HeavyDutyInspector
{
    public class NamedMonoBehaviourAttribute : PropertyAttribute
    {
        public NamedMonoBehaviourAttribute()
        {
        }
    }
}
