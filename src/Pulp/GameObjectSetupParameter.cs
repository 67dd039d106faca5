using UnityEngine;

namespace Pulp
{
	public class GameObjectSetupParameter : SetupParameter<GameObject, GameObjectEvent>
	{
	}
}
