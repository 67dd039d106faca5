using UnityEngine;

namespace Pulp
{
    /// Base class for components that displays properties of a vector3.
    public abstract class Vector3PropertyDisplayer : PropertyDisplayer<Vector3, Vector3Event, Vector3Displayer>
    {
    }
}
