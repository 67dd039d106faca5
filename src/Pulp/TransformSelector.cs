using UnityEngine;

namespace Pulp
{
    /// Componnent that allows to select a transform.
    public class TransformSelector : ItemSelector<Transform, TransformEvent>
    {
    }
}
