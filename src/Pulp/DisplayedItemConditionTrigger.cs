using UnityEngine;
using UnityEngine.Events;

namespace Pulp
{
    /// Component that allows to trigger actions when a displayed item represent a specific state.
    /// For exemple when a displayed Texture isn't null, displayed Vector3 Y is positive, or a displayed GameObject is active.
    public abstract class DisplayedItemConditionTriggerBase : MonoBehaviour
    {
    }

    /// Component that allows to trigger actions when a displayed resource represent a specific state.
    /// For exemple when a displayed Texture isn't null, displayed Vector3 Y is positive, or a displayed GameObject is active.
    public abstract class DisplayedItemConditionTrigger<ITEM, EVENT, DISPLAYER> : DisplayedItemConditionTriggerBase
        where EVENT : UnityEngine.Events.UnityEvent<ITEM>, new()
        where DISPLAYER : ItemDisplayer<ITEM, EVENT>
    {
        /// The displayer from which the event are retrieved.
        /// Is the closest on object.
        [Header("Source (Set 'None' to use the parent one)")]
        [SerializeField]
        private DISPLAYER source;

        /// <summary>
        /// Each subclass decides what counts as null for ITEM, since a struct such as Vector3 has
        /// no null of its own.
        /// </summary>
        protected abstract bool IsNull(ITEM item);
        /// <summary>
        /// Decides whether onTrue or onFalse applies. The three events below stay serialized, but
        /// HideInInspector keeps them out of the default inspector.
        /// </summary>
        protected abstract bool TestCondition(ITEM item);

        /// Event raised when the item is valid for the condition.
        [Header("Events")]
        [SerializeField, HideInInspector]
        public EVENT onTrue = new EVENT();
        /// Event raised when the item is invalid for the condition.
        [SerializeField, HideInInspector]
        public EVENT onFalse = new EVENT();
        /// Event raised when the item is null.
        [SerializeField, HideInInspector]
        public UnityEvent onNullItem = new UnityEvent();

        /// Gets/sets the source for events.
        /// It is the source from which the target is retrieved.
        public DISPLAYER Source
        {
            get
            {
                return source;
            }
            // Only stores the reference. Nothing is raised here.
            set
            {
                source = value;
            }
        }
    }
}
