/*
 * Setup parameter that holds a Transform and passes it through a TransformEvent.
 */
using UnityEngine;

namespace Pulp
{
	public class TransformSetupParameter : SetupParameter<Transform, TransformEvent>
	{
	}
}
