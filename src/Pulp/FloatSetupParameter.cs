namespace Pulp
{
	public class FloatSetupParameter : SetupParameter<float, FloatEvent>
	{
	}
}
