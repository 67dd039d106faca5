/*
 * Item displayer for RectTransform values, limited to one per GameObject.
 */
using Pulp;
using UnityEngine;

namespace Pulp
{
    [DisallowMultipleComponent]
    public class RectTransformDisplayer : ItemDisplayer<RectTransform, RectTransformEvent>
    { }
}
