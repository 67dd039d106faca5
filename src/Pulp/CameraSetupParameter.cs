/*
 * Setup parameter that holds a Camera and passes it through a CameraEvent.
 */
using UnityEngine;

namespace Pulp
{
	public class CameraSetupParameter : SetupParameter<Camera, CameraEvent>
	{
	}
}
