/// <summary>
/// Base Condition. This is the central class of the condition system.
/// Of course, this class can be extended and combined in many ways,
/// but the idea is to provide a central, reusable test system ,
/// that any component can use to auto-update, trigger or cancel actions.
/// 
/// Example Conditions :
/// - And condition will return true if all its children conditions are true.
/// - Or condition will return true if at least one of its children conditions is true.
/// - Has tag condition will return true if a reference GameObject has (or don't have) a tag.
/// - Invert condition will return true if its children condition is false.
/// </summary>
public abstract class Condition : UnityEngine.MonoBehaviour, ICondition
{
	[UnityEngine.SerializeField]
    bool not;

    /// <summary>
    /// Alias for Test()
    /// </summary>
	public bool IsTrue { get { return Test(); } }

    /// <summary>
    /// Alias for !Test()
    /// </summary>
	public bool IsFalse { get { return !Test(); } }

	protected abstract bool InternalTest();
	/// <summary>
	/// XOR with not: InternalTest true and not true gives false. IsTrue and IsFalse each evaluate
	/// the test again.
	/// </summary>
	public bool Test() { return InternalTest() != not; }
}


/// <summary>
/// Parameter-holding Condition.
/// Allows to specify a parameter for the condition.
/// </summary>
public abstract class Condition<T> : UnityEngine.MonoBehaviour, ICondition<T>
{
    [UnityEngine.SerializeField]
    bool not;

    protected abstract bool InternalTest(T param);

    /// <summary>
    /// Negation is applied here in one place, so IsTrueFor and IsFalseFor both follow it.
    /// </summary>
    public bool Test(T param)
    {
        return InternalTest(param) != not;
    }

    public bool IsTrueFor(T param)
    {
        return Test(param);
    }

    public bool IsFalseFor(T param)
    {
        return !Test(param);
    }
}
