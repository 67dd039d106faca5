using UnityEngine;

namespace Pulp
{
    /// Componnent that allows to diplay a sprite.
    [DisallowMultipleComponent]
    public class SpriteDisplayer : ItemDisplayer<Sprite, SpriteEvent>
    {
    }
}
