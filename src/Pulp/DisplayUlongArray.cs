/*
 * Three components that react to a displayed ulong array: one forwards the array itself, and the
 * other two report its element count as an int or a long. The length variants raise onNullItem for
 * a null array and report 0 for an empty one. The file also declares the concrete ulong array
 * displayer types.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Pulp
{
    public class DisplayUlongArray : UlongArrayPropertyDisplayer
    {
        public UlongArrayEvent onDisplay = new UlongArrayEvent();

        protected override void OnDisplayedItemChange(ulong[] item)
        {
            if (this == null)
            {
                return;
            }
            onDisplay.Invoke(item);
        }
    }

    public class DisplayUlongArrayLength : UlongArrayPropertyDisplayer
    {
        public IntEvent onDisplay = new IntEvent();
        public UnityEvent onNullItem = new UnityEvent();

        protected override void OnDisplayedItemChange(ulong[] item)
        {
            if (this == null)
            {
                return;
            }
            if (item == null)
            {
                onNullItem.Invoke();
            }
            else
            {
                onDisplay.Invoke(item != null ? item.Length : 0);
            }
        }
    }

    public class DisplayUlongArrayLongLength : UlongArrayPropertyDisplayer
    {
        public LongEvent onDisplay = new LongEvent();
        public UnityEvent onNullItem = new UnityEvent();

        protected override void OnDisplayedItemChange(ulong[] item)
        {
            if (this == null)
            {
                return;
            }
            if (item == null)
            {
                onNullItem.Invoke();
            }
            else
            {
                // LongLength gives the count as a long, to match the LongEvent listeners.
                onDisplay.Invoke(item != null ? item.LongLength : 0L);
            }
        }
    }

    /// <summary>
    /// DisallowMultipleComponent keeps one such displayer per GameObject.
    /// </summary>
    [DisallowMultipleComponent]
    public class UlongArrayDisplayer : ItemDisplayer<ulong[], UlongArrayEvent>
    {
    }

    public abstract class UlongArrayPropertyDisplayer : PropertyDisplayer<ulong[], UlongArrayEvent, UlongArrayDisplayer>
    {
    }
}
