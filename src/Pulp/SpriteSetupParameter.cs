/*
 * Setup parameter that holds a Sprite and passes it through a SpriteEvent.
 */
using UnityEngine;

namespace Pulp
{
	public class SpriteSetupParameter : SetupParameter<Sprite, SpriteEvent>
	{
	}
}
