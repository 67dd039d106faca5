/*
 * Writes a ulong into the required Text component through format each time the displayed value
 * changes, skips destroyed components, and defines the ulong displayer types.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Pulp
{
    [DisallowMultipleComponent]
    [RequireComponent(typeof(Text))]
    public class DisplayUlongText : UlongPropertyDisplayer
    {
        public string format = "{0}";

        protected override void OnDisplayedItemChange(ulong item)
        {
            if (this == null)
            {
                return;
            }
            GetComponent<Text>().text = string.Format(format, item);
        }
    }

    public class UlongDisplayer : ItemDisplayer<ulong, UlongEvent>
    {
    }

    public abstract class UlongPropertyDisplayer : PropertyDisplayer<ulong, UlongEvent, UlongDisplayer>
    {
    }
}
