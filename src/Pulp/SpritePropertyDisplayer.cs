using UnityEngine;

namespace Pulp
{
    /// Base class for components that displays properties of a sprite.
    public abstract class SpritePropertyDisplayer : PropertyDisplayer<Sprite, SpriteEvent, SpriteDisplayer>
    {
    }
}
