/*
 * Setup parameter that holds an int and passes it through an IntEvent.
 */
namespace Pulp
{
	public class IntSetupParameter : SetupParameter<int, IntEvent>
	{
	}
}
