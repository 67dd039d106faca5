using Pulp;
using UnityEngine;

/// <summary>
/// Declared outside the namespace so both the displayer and the property displayers can share one
/// event type.
/// </summary>
[System.Serializable]
public class RectTransformEvent : UnityEngine.Events.UnityEvent<RectTransform>
{ }

namespace Pulp
{
    [DisallowMultipleComponent]
    public class RectTransformDisplayer : ItemDisplayer<RectTransform, RectTransformEvent>
    { }
}
