using UnityEngine;

namespace Pulp
{
    /// Base class for components that displays properties of a transform.
    public abstract class TransformPropertyDisplayer : PropertyDisplayer<Transform, TransformEvent, TransformDisplayer>
    {
    }
}
