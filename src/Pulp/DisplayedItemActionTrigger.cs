using UnityEngine;

namespace Pulp
{
    /// Component that allows to trigger actions when a displayed item is invoked.
    public abstract class DisplayedItemActionTrigger<ITEM, EVENT, DISPLAYER> : MonoBehaviour
        where EVENT : UnityEngine.Events.UnityEvent<ITEM>, new()
        where DISPLAYER : ItemDisplayer<ITEM, EVENT>
    {
        /// The displayer from which the displayed item is retrieved.
        /// Is the closest on object.
        [Header("Source (Set 'None' to use the parent one)")]
        [SerializeField]
        private DISPLAYER source;
        /// Event raised when the displayed item is initialized, set or changed.
        [Header("Events")]
        public EVENT onInvoke = new EVENT();

        /// Gets/sets the source for events.
        /// It is the source from which the target is retrieved.
        public DISPLAYER Source
        {
            get
            {
                return source;
            }
            // Only stores the reference. Nothing is raised and onInvoke is left untouched.
            set
            {
                source = value;
            }
        }

        /// The default value to initialize onSelect upon destruction.
        public virtual ITEM DefaultValue
        {
            // default(ITEM) is null for reference types and zero for structs such as Vector3.
            // Subclasses can override it.
            get
            {
                return default(ITEM);
            }
        }
    }
}
