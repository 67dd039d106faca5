/*
 * Writes a float into the required Text component through a format string, and declares the
 * concrete float displayer types. Unity can attach only non-generic components, which is why these
 * closed subclasses exist.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Pulp
{
    [RequireComponent(typeof(Text))]
    public class DisplayFloatText : FloatPropertyDisplayer
    {
        public string format = "{0}";

        protected override void OnDisplayedItemChange(float item)
        {
            if (this == null)
            {
                return;
            }
            GetComponent<Text>().text = string.Format(format, item);
        }
    }

    public class FloatDisplayer : ItemDisplayer<float, FloatEvent>
    {
    }

    public abstract class FloatPropertyDisplayer : PropertyDisplayer<float, FloatEvent, FloatDisplayer>
    {
    }
}
