using System.Collections.Generic;

/// <summary>
/// Supports "true" and "false" (or "and not") combinations.
/// </summary>
public class CompositeCondition : Condition
{
    public CompositeConditionType type;
    public List<Condition> conditions;

    /// <summary>
    /// Each child's own "not" is already applied inside its Test(), and this condition's "not" is
    /// applied on top of the combined result.
    /// </summary>
    protected override bool InternalTest()
    {
        return type.Test(conditions);
    }
}
