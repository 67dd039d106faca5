using UnityEngine;

/// <summary>
/// Condition made to test UnityObject-related things.
/// </summary>
public abstract class UnityObjectCondition : Condition<Object> {}
