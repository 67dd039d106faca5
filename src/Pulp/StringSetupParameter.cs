/*
 * Setup parameter that holds a string and passes it through a StringEvent.
 */
namespace Pulp
{
	public class StringSetupParameter : SetupParameter<string, StringEvent>
	{
	}
}
