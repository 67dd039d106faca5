using UnityEngine;

namespace Pulp
{
    /// Componnent that allows to diplay a vector3.
    [DisallowMultipleComponent]
    public class Vector3Displayer : ItemDisplayer<Vector3, Vector3Event>
    {
    }
}
