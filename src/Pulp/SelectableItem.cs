/*
 * Connects one displayer's item to an ItemsSelectorBase so the GameObject can select, deselect or
 * toggle that item, and raises onSelected and onDeselected when its own item's selection state
 * changes. While enabled it listens both to the selector's events and to the displayer's item
 * changes. It re-evaluates selection when the selector is swapped or the displayed item is
 * replaced. Without an assigned selector, Start looks one up on this object or its parents.
 */
namespace Pulp
{
    using UnityEngine;
    using UnityEngine.Events;

    public partial class SelectableItem<ITEM,EVENT, DISPLAYER> : MonoBehaviour
        where EVENT : UnityEvent<ITEM>, new()
        where DISPLAYER : ItemDisplayer<ITEM, EVENT>
    {
        //==============================================================================================================================
        [Header("Selector (set None to use parent)")]
        [SerializeField]
        private ItemsSelectorBase<ITEM, EVENT> selector = null;

        //==============================================================================================================================
        [Header("Options")]
        public bool deselectOnDisable = false;
        public bool deselectOnDestroy = false;

        //==============================================================================================================================
        private ItemsSelectorBase<ITEM, EVENT> lastSelector = null;

        private DISPLAYER displayer = null;

        //==============================================================================================================================
        [Header("Events")]
        public UnityEvent onSelected = new UnityEvent();
        public UnityEvent onDeselected = new UnityEvent();

        /// <summary>
        /// The item last seen from the displayer, used to tell which item lost its selection when
        /// the displayed item changes.
        /// </summary>
        private ITEM lastItem = default(ITEM);

        //==============================================================================================================================
        public ItemsSelectorBase<ITEM, EVENT> Selector
        {
            get { return selector; }
            set
            {
                if(value != lastSelector)
                {
                    if(isActiveAndEnabled)
                    {
                        // Captured before switching so a state change between the two selectors
                        // can be reported. Example: an item selected in the old selector but not
                        // in the new one raises onDeselected.
                        bool wasSelected = IsSelected;
                        StopListening(lastSelector);
                        lastSelector = selector = value;
                        StartListening(value);

                        if(IsSelected != wasSelected)
                        {
                            if (wasSelected)
                                onDeselected.Invoke();
                            else
                                onSelected.Invoke();
                        }
                    }
                    else
                        lastSelector = selector = value;
                }
            }
        }

        //==============================================================================================================================
        public bool IsSelected
        {
            // False whenever no selector is set, whatever the item.
            get { return selector != null && selector.IsSelected(Item); }
            set
            {
                if (value)
                    Select();
                else
                    Deselect();
            }
        }

        //==============================================================================================================================
        protected virtual void Awake()
        {
            displayer = GetComponent<DISPLAYER>();
        }

        //==============================================================================================================================
        protected virtual void OnValidate()
        {
            displayer = GetComponent<DISPLAYER>();
            // Routes the Inspector value through the setter so listeners move to the newly chosen
            // selector.
            Selector = selector;
        }

        //==============================================================================================================================
        protected virtual void Start()
        {
            // Start runs after OnEnable, so the setter sees the component active, subscribes to
            // the found selector and raises onSelected if the item is already selected there.
            // GetComponentInParent also checks this GameObject.
            if (selector == null)
                Selector = GetComponentInParent<ItemsSelectorBase<ITEM, EVENT>>();
        }
        
        //==============================================================================================================================
        protected virtual void OnEnable()
        {
            // The overload without arguments subscribes to the displayer's item changes and to the
            // selector.
            StartListening();

            // Replays the current state on enable; nothing is raised for the unselected case.
            if (IsSelected)
                onSelected.Invoke();
        }

        //==============================================================================================================================
        protected virtual void OnDisable()
        {
            // Deselecting happens before listeners are removed, so the selector's deselect event
            // can still reach this component.
            if (deselectOnDisable)
                Deselect();

            StopListening();
        }

        //==============================================================================================================================
        protected virtual void OnDestroy()
        {
            if (deselectOnDestroy)
                Deselect();
        }

        //==============================================================================================================================
        private void StopListening()
        {
            if (displayer != null)
                displayer.onDisplayedItemChange.RemoveListener(OnItemChange);

            // Resetting lastItem means the first item change after re-enabling compares against
            // the default value.
            lastItem = default(ITEM);
            StopListening(selector);
        }

        private void StartListening(ItemsSelectorBase<ITEM, EVENT> selector)
        {
            if (selector != null)
            {
                selector.OnItemSelectedEvent.AddListener(OnItemSelected);
                selector.OnItemDeselectedEvent.AddListener(OnItemDeselected);
            }
        }

        private void StopListening(ItemsSelectorBase<ITEM, EVENT> selector)
        {
            if (selector != null)
            {
                selector.OnItemSelectedEvent.RemoveListener(OnItemSelected);
                selector.OnItemDeselectedEvent.RemoveListener(OnItemDeselected);
            }
        }

        //==============================================================================================================================
        private void OnItemChange(ITEM newItem)
        {
            // Example: switching from A, selected, to B, unselected, raises only onDeselected;
            // from A to C with both selected raises onDeselected then onSelected.
            ITEM oldItem = lastItem;
            lastItem = newItem;
            // lastItem is updated even without a selector so a later change compares against the
            // right item.
            if (selector == null)
                return;

            if (selector.IsSelected(oldItem))
                onDeselected.Invoke();

            if (selector.IsSelected(newItem))
                onSelected.Invoke();
        }

        //==============================================================================================================================
        public void Select()
        {
            // Select, Deselect and SwitchSelection act on the displayed Item and do nothing
            // without a selector.
            if (selector != null)
                selector.Select(Item);
        }

        //==============================================================================================================================
        public void Deselect()
        {
            if (selector != null)
                selector.Deselect(Item);
        }

        //==============================================================================================================================
        public void SwitchSelection()
        {
            if (selector != null)
                selector.SwitchItemSelection(Item);
        }
    }
}
