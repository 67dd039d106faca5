/*
 * Declares the UnityObjectSet event, property-displayer base and item displayer types, and a
 * displayer that raises onTrue when the displayed set is empty, onFalse when it holds anything and
 * onNullItem when no set is displayed.
 */
using Pulp;

namespace Pulp
{
    [System.Serializable]
    public class UnityObjectSetEvent : UnityEngine.Events.UnityEvent<UnityObjectSet>
    { }

    public abstract class UnityObjectSetPropertyDisplayer : PropertyDisplayer<UnityObjectSet, UnityObjectSetEvent, UnityObjectSetDisplayer>
    { }

    [UnityEngine.DisallowMultipleComponent]
    public class UnityObjectSetDisplayer : ItemDisplayer<UnityObjectSet, UnityObjectSetEvent>
    { }


    public class DisplayUnityObjectSetIsEmpty : UnityObjectSetPropertyDisplayer
    {
        public UnityEngine.Events.UnityEvent onTrue = new UnityEngine.Events.UnityEvent();
        public UnityEngine.Events.UnityEvent onFalse = new UnityEngine.Events.UnityEvent();
        public UnityEngine.Events.UnityEvent onNullItem = new UnityEngine.Events.UnityEvent();

        protected override void OnDisplayedItemChange(UnityObjectSet item)
        {
            // Returns early if this component has already been destroyed, using Unity's overloaded
            // null comparison.
            if (this == null)
                return;

            if (item == null)
                onNullItem.Invoke();
            else
            {
                if (item.IsEmpty)
                    onTrue.Invoke();
                else
                    onFalse.Invoke();
            }
        }
    }
}
