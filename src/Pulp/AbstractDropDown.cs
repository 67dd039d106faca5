/*
 * Binds a typed option list to the Unity UI Dropdown on the same object. Setting Options marks the
 * component dirty through RefreshablesRefresherUtils. Refresh, reported as due at LateUpdate,
 * rebuilds the labels with ToOptionData and reselects the previously shown item by value.
 * onSelected carries the typed item and is raised when the user picks an entry and whenever
 * SelectedIndex or SelectedItem is set, so every Refresh raises it too.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Pulp
{
    [UnityEngine.RequireComponent(typeof(UnityEngine.UI.Dropdown))]
    public abstract class AbstractDropDown<ITEM, EVENT> : MonoBehaviour, IRefreshable
        where EVENT : UnityEvent<ITEM>, new()
    {
        /// <summary>
        /// Filled in Awake; the getters fetch it again when used before Awake.
        /// </summary>
        protected UnityEngine.UI.Dropdown dropdown { get; private set; }

        [SerializeField]
        protected List<ITEM> options = null;
        public List<ITEM> Options
        {
            get
            {
                return options;
            }
            set
            {
                // Reference comparison: changing the current list in place and assigning it again
                // does not mark it dirty.
                if (value != options)
                {
                    options = value;
                    RefreshablesRefresherUtils.SetDirty(this);
                }
            }
        }

        // The list the Dropdown's options were last built from.
        private List<ITEM> shownOptions = null;

        protected abstract UnityEngine.UI.Dropdown.OptionData ToOptionData(ITEM item);

        public EVENT onSelected = new EVENT();

        public int SelectedIndex
        {
            get
            {
                // Returns the raw Dropdown value, which can refer to the old labels until the next
                // Refresh.
                if (dropdown == null)
                {
                    dropdown = GetComponent<UnityEngine.UI.Dropdown>();
                }
                return dropdown.value;
            }
            set
            {
                if (dropdown == null)
                {
                    dropdown = GetComponent<UnityEngine.UI.Dropdown>();
                }
                // Index -1 means no selection; with 3 options, 7 becomes 2 and -4 becomes -1.
                // Set without the Dropdown's own change event, so listeners are told once, here.
                dropdown.SetValueWithoutNotify(options != null ?
                    Mathf.Clamp(value, -1, options.Count - 1) :
                    -1);

                // Fires even when the index did not change.
                onSelected.Invoke(SelectedItem);
            }
        }
        public virtual ITEM SelectedItem
        {
            get
            {
                if (dropdown == null)
                {
                    dropdown = GetComponent<UnityEngine.UI.Dropdown>();
                }
                int index = dropdown.value;
                // An out-of-range index or no options gives default(ITEM), for example index -1,
                // or index 4 after the list shrank to 3.
                return options != null && index >= 0 && index < options.Count ?
                    options[index] :
                    default(ITEM);
            }
            set
            {
                if (dropdown == null)
                {
                    dropdown = GetComponent<UnityEngine.UI.Dropdown>();
                }
                // For value-type items the null test always passes. An item not in options makes
                // IndexOf return -1, meaning no selection.
                if (options != null && value != null)
                {
                    SelectedIndex = options.IndexOf(value);
                }
                else
                {
                    SelectedIndex = -1;
                }
            }
        }

        private void Awake()
        {
            dropdown = GetComponent<UnityEngine.UI.Dropdown>();
        }

        private void OnEnable()
        {
            // Relies on dropdown cached in Awake, which Unity runs before the first OnEnable.
            // Marking dirty here matters because Refresh returns early while disabled, so changes
            // made then appear only after re-enabling.
            dropdown.onValueChanged.AddListener(OnDropdownValueChanged);
            RefreshablesRefresherUtils.SetDirty(this);
        }
        private void OnDisable()
        {
            dropdown.onValueChanged.RemoveListener(OnDropdownValueChanged);
        }

        /// <summary>
        /// Converts the Dropdown's int value into the typed item for onSelected.
        /// </summary>
        private void OnDropdownValueChanged(int value)
        {
            onSelected.Invoke(SelectedItem);
        }

        /// <summary>
        /// Goes through Options, so the empty list is applied at the next Refresh.
        /// </summary>
        public void Clear()
        {
            Options = null;
        }

        public RefreshTime RefreshTime
        {
            get
            {
                return RefreshTime.LateUpdate;
            }
        }

        public void Refresh()
        {
            // `this == null` is Unity's test for a destroyed component; an inactive one is skipped
            // and redone by OnEnable.
            if (this == null || !isActiveAndEnabled)
            {
                return;
            }
            if (dropdown == null)
            {
                dropdown = GetComponent<UnityEngine.UI.Dropdown>();
            }

            if (options == null)
            {
                dropdown.options = new List<UnityEngine.UI.Dropdown.OptionData>(0);

                // This also raises onSelected with default(ITEM).
                SelectedIndex = -1;
            }
            else
            {
                // Capture the selection from the list the options on screen were built from (Options
                // already holds the new one), then pick it again by value, so the same item stays
                // selected after reordering. If it is gone, nothing is selected.
                List<ITEM> shown = shownOptions ?? options;
                int index = dropdown.value;
                ITEM selectedItem = index >= 0 && index < shown.Count ? shown[index] : default(ITEM);
                // Recorded before the rebuild, so the next Refresh reads the old selection against
                // the list it came from.
                shownOptions = options;

                var dataOptions = new List<UnityEngine.UI.Dropdown.OptionData>(options.Count);
                foreach (var item in options)
                {
                    dataOptions.Add(ToOptionData(item));
                }
                dropdown.options = dataOptions;

                // Raises onSelected on every rebuild, even if the selection is unchanged. Example:
                // shown [a,b,c] at index 1 with new options [c,b] selects index 1 (b); with new
                // options [a,c] it selects -1.
                SelectedItem = selectedItem;
            }
        }
    }
}
