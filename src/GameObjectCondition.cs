using UnityEngine;

/// <summary>
/// Condition made to test GameObject-related things.
/// </summary>
public abstract class GameObjectCondition : Condition<GameObject>
{
    /// <summary>
    /// Shortcut for a Component: the check runs on the GameObject it is attached to. A null target
    /// throws.
    /// </summary>
    public bool Test(Component target)
    {
        return Test(target.gameObject);
    }
}
