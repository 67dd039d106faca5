/*
 * Non-generic int item selector that Unity can attach to a GameObject.
 */
using UnityEngine;

namespace Pulp
{
    public class IntSelector : ItemSelector<int, IntEvent>
    {

    }
}
