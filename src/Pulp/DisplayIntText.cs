/*
 * Writes an int into the sibling Text component using format; for example, "{0} pts" with 5 gives
 * "5 pts". It also defines the concrete int displayer, list displayer and property displayer types
 * over the generic bases.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Pulp
{
    [DisallowMultipleComponent]
    [RequireComponent(typeof(Text))]
    public class DisplayIntText : IntPropertyDisplayer
    {
        public string format = "{0}";

        protected override void OnDisplayedItemChange(int item)
        {
            if (this == null)
            {
                return;
            }
            GetComponent<Text>().text = string.Format(format, item);
        }
    }

    [DisallowMultipleComponent]
    public class IntDisplayer : ItemDisplayer<int, IntEvent>
    {
    }

    public class IntListDisplayer : ItemsListDisplayer<int, IntEvent, IntDisplayer>
    {
    }

    public abstract class IntPropertyDisplayer : PropertyDisplayer<int, IntEvent, IntDisplayer>
    {
    }
}
