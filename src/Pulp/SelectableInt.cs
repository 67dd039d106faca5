/*
 * Selectable int item; it requires an IntDisplayer on the same GameObject.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Pulp
{
    [DisallowMultipleComponent]
    [RequireComponent(typeof(IntDisplayer))]
    public class SelectableInt : SelectableItem<int, IntEvent, IntDisplayer>
    {
    }
}
