/*
 * Relays a selector's select and deselect events through this component's own events while it is
 * enabled. StartListening first unsubscribes from the previously registered selector, so switching
 * Selector or re-enabling does not leave duplicate listeners. It then replays the current
 * selection as a select event so this component starts in step with the selector.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Pulp
{
    // Listens to an ItemSelector and raises same events.
    public abstract class ItemSelectorListener<ITEM, EVENT, SELECTOR> : MonoBehaviour
        where EVENT : UnityEvent<ITEM>, new()
        where SELECTOR : ItemSelector<ITEM, EVENT>
    {
        #region Private Fields
        [Header("Target")]
        [SerializeField]
        private SELECTOR selector = null;

        /// <summary>
        /// The selector that currently holds this component's listeners; it can differ from
        /// selector after an Inspector edit, which is why removal goes through it.
        /// </summary>
        private SELECTOR registeredTarget = null;

        [Header("Events")]
        public EVENT onItemSelected = new EVENT();
        public EVENT onItemDeselected = new EVENT();
        #endregion


        #region Properties
        public SELECTOR Selector
        {
            get { return selector; }
            set
            {
                // Assigning the same selector is a no-op; a new one is subscribed to only while
                // the component is active and enabled, otherwise OnEnable does it.
                if (value == selector)
                    return;

                selector = value;
                if(isActiveAndEnabled)
                    StartListening();
            }
        }
        #endregion

        #region Unity Methods
        private void OnValidate()
        {
        }
        #endregion

        #region Scene Management
        private void OnEnable()
        {
            StartListening();
        }

        private void OnDisable()
        {
            StopListening();
        }
        #endregion

        #region Private Methods
        private void StartListening()
        {
            StopListening();

            if(selector != null)
            {
                selector.onItemSelected.AddListener(OnItemSelected);
                selector.onItemDeselected.AddListener(OnItemDeselected);
                registeredTarget = selector;

                // A null SelectedItem means nothing is selected, so nothing is replayed.
                ITEM selectedItem = selector.SelectedItem;
                if (!ReferenceEquals(selectedItem, null))
                    OnItemSelected(selectedItem);
            }
        }

        private void StopListening()
        {
            if(registeredTarget != null)
            {
                registeredTarget.onItemSelected.RemoveListener(OnItemSelected);
                registeredTarget.onItemDeselected.RemoveListener(OnItemDeselected);
                registeredTarget = null;
            }
        }
        #endregion

        #region Event Callbacks
        private void OnItemSelected(ITEM item)
        {
            onItemSelected.Invoke(item);
        }

        private void OnItemDeselected(ITEM item)
        {
            onItemDeselected.Invoke(item);            
        }
        #endregion
    }
}
