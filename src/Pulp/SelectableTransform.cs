using UnityEngine;

namespace Pulp
{
    /// Component that allows to select a transform.
    [RequireComponent(typeof(TransformDisplayer))]
    public class SelectableTransform : SelectableItem<Transform, TransformEvent, TransformDisplayer>
    {
    }
}
