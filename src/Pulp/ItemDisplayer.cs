/*
 * ItemDisplayer<ITEM> is the base that exposes Item, and ItemDisplayer<ITEM, EVENT> holds one item
 * and broadcasts it through onDisplayedItemChange. A change of Item while active, and each
 * OnEnable, drops the previous subscription. It then subscribes to the item's ValueChangeEvent
 * when the item is an IValueChangeNotifier, and raises the event once. Listeners such as
 * PropertyDisplayer therefore see both new items and changes inside the current one. While
 * disabled, the item is only stored.
 */
using HeavyDutyInspector;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Pulp
{
    public abstract class ItemDisplayer<ITEM> : MonoBehaviour
    {
        public abstract ITEM Item
        {
            get; set;
        }

        /// <summary>
        /// Clears the display by setting default(ITEM).
        /// </summary>
        public void DisplayNone()
        {
            Item = default(ITEM);
        }
    }
    public abstract class ItemDisplayer<ITEM, EVENT> : ItemDisplayer<ITEM>
        where EVENT : UnityEvent<ITEM>, new()
    {
        [Header("Parameters")]
        [SerializeField]
        public bool displayItemOnAwake = false;
        /// <summary>
        /// Used only by Awake, and only when displayItemOnAwake is true.
        /// </summary>
        [SerializeField]
        [HideConditional("displayItemOnAwake", true)]
        private ITEM awakeItem = default;

        [Header("Debug")]
        [SerializeField]
        [ReadOnlyInInspector]
        private ITEM item = default;
        public override ITEM Item
        {
            get
            {
                return item;
            }
            set
            {
                // Set before the equality test, so even assigning the current value stops Awake
                // from overwriting it. An equal value raises nothing.
                initialized = true;
                if (!EqualityComparer<ITEM>.Default.Equals(value, item))
                {
                    item = value;
                    if (isActiveAndEnabled)
                    {
                        StartListening();
                    }
                }
            }
        }

        private bool initialized = false;
        private UnityEvent registeredEvent = null;

        [Header("Events")]
        public EVENT onDisplayedItemChange = new EVENT();

        protected virtual void Awake()
        {
            // An Item assigned before Awake (possible while the object stays inactive) is kept;
            // otherwise awakeItem or default is used. Assigning default to an item that is already
            // default raises nothing.
            if (!initialized)
            {
                Item = displayItemOnAwake ?
                    awakeItem :
                    default(ITEM);
            }
        }
        protected virtual void OnValidate()
        { }
        protected virtual void OnEnable()
        {
            StartListening();
        }
        protected virtual void OnDisable()
        {
            StopListening();
        }
        /// <summary>
        /// Raises the event again without touching subscriptions.
        /// </summary>
        public void Refresh()
        {
            onDisplayedItemChange.Invoke(item);
        }


        private void StartListening()
        {
            // Unsubscribes first, so at most one item event is registered at a time.
            StopListening();

            if (item is IValueChangeNotifier iValueChangeNotifier)
            {
                var evt = iValueChangeNotifier.ValueChangeEvent;
                if (evt != null)
                {
                    evt.AddListener(OnDisplayedItemChange);
                    registeredEvent = evt;
                }
            }

            OnDisplayedItemChange();
        }
        private void StopListening()
        {
            if (registeredEvent != null)
            {
                registeredEvent.RemoveListener(OnDisplayedItemChange);
                registeredEvent = null;
            }
        }
        protected virtual void OnDisplayedItemChange()
        {
            // Skips a destroyed displayer that is still registered on an item's event.
            if (this != null)
            {
                onDisplayedItemChange.Invoke(item);
            }
        }
    }
}
