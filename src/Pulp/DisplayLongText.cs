/*
 * Shows a long in the required Text component via string.Format with format, fetching the Text
 * component on every change, and defines the long displayer types it builds on.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Pulp
{
    [DisallowMultipleComponent]
    [RequireComponent(typeof(Text))]
    public class DisplayLongText : LongPropertyDisplayer
    {
        public string format = "{0}";

        protected override void OnDisplayedItemChange(long item)
        {
            if (this == null)
            {
                return;
            }
            GetComponent<Text>().text = string.Format(format, item);
        }
    }

    public class LongDisplayer : ItemDisplayer<long, LongEvent>
    {
    }

    public abstract class LongPropertyDisplayer : PropertyDisplayer<long, LongEvent, LongDisplayer>
    {
    }
}
