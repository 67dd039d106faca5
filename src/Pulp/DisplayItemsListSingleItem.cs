/*
 * A Unity component that picks one item from a list by selectMode and raises onDisplay with it.
 * Display is the entry point, and GetItem does the choosing.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Pulp
{
    /// Componnent that allows to display a single item choosen from a list.
    public class DisplayItemsListSingleItem<ITEM, EVENT> : MonoBehaviour
        where EVENT : UnityEngine.Events.UnityEvent<ITEM>, new()
    {
        public SingleItemSelectMode selectMode;
        /// Event raised when the selected item change.
        public EVENT onDisplay = new EVENT();

        public void Display(IList<ITEM> list)
        {
            // onDisplay is raised even when nothing can be picked, and then it carries
            // default(ITEM).
            onDisplay.Invoke(GetItem(list, selectMode));
        }

        private ITEM GetItem(IList<ITEM> list, SingleItemSelectMode mode)
        {
            if (list != null && list.Count > 0)
            {
                // The choice follows the selectMode field. A null or empty list, or an unlisted
                // mode, falls through to default(ITEM).
                switch (selectMode)
                {
                    case SingleItemSelectMode.First:
                        return list[0];
                    case SingleItemSelectMode.Last:
                        return list[list.Count - 1];
                    case SingleItemSelectMode.Random:
                        // The integer Random.Range excludes its upper bound, so for Count 4 the
                        // index is 0 to 3.
                        return list[Random.Range(0, list.Count)];
                    default:
                        break;
                }
            }

            return default(ITEM);
        }
    }
}
