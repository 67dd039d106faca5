namespace Pulp
{
	/// <summary>
	/// A concrete class of IsValueInListConditionalTrigger specialized for ulongs.
	/// </summary>

	public class IsUlongInListConditionalTrigger
		: IsValueInListConditionalTrigger<ulong>
	{
	}
}
