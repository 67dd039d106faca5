namespace Pulp
{
	/// <summary>
	/// A concrete class of IsValueInListConditionalTrigger specialized for ints.
	/// </summary>
	
	public class IsIntInListConditionalTrigger
		: IsValueInListConditionalTrigger<int>
	{
	}
}
