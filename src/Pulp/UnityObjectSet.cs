/*
 * A concrete set asset of UnityEngine.Object items that can be created from the asset menu.
 */
using UnityEngine;

namespace Pulp
{
    [CreateAssetMenu(menuName = "PulpBundle/Sets/UnityObjectSet")]
    public class UnityObjectSet : SetAsset<Object, UnityObjectEvent>
    {
    }
}
