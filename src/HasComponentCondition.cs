using UnityEngine;

/// <summary>
/// Checks if the given gameObject has a component of the given type.
/// This class is abstract and must be subclassed to compile.
/// </summary>
public abstract class HasComponentCondition<T> : GameObjectCondition where T : Component
{
    protected override bool InternalTest(GameObject target)
    {
        return target.GetComponent<T>() != null;
    }
}
