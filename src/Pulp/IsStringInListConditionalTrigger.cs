namespace Pulp
{
	/// <summary>
	/// A concrete class of IsValueInListConditionalTrigger specialized for strings.
	/// </summary>
	
	public class IsStringInListConditionalTrigger
		: IsValueInListConditionalTrigger<string>
	{
	}
}
