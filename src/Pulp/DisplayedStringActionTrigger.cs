/*
 * Concrete string version of the generic displayed item action trigger.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Pulp
{
    public class DisplayedStringActionTrigger : DisplayedItemActionTrigger<string, StringEvent, StringDisplayer>
    {

    }
}
