/*
 * Hands the selector found on this GameObject to the SelectableItem of every displayer the target
 * list currently holds. It does this when listening starts and again on each ValueChangeEvent from
 * the list, so displayers created by a refresh also get the selector. Awake has to run first,
 * since RegisterInSelectables does nothing while selector is null; Unity calls Awake before
 * OnEnable.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Pulp
{
    // Listens to a ListProvider and automatically sets ListDisplayers to listeners to ItemSelector.
    public class ListItemSelector<ITEM, EVENT, DISPLAYER, LIST> : MonoBehaviour
        where EVENT : UnityEvent<ITEM>, new()
        where DISPLAYER : ItemDisplayer<ITEM, EVENT>
        where LIST : class, IItemsList<ITEM, EVENT, DISPLAYER>, IValueChangeNotifier
    {
        #region Private Fields
        [SerializeField]
        private LIST target = null;

        /// <summary>
        /// Looked up once in Awake and never reassigned, so a selector added to the GameObject
        /// later is not picked up.
        /// </summary>
        private ItemsSelectorBase<ITEM, EVENT> selector = null;

        /// <summary>
        /// The list that currently has OnListRefreshed attached, kept so removal reaches it even
        /// after target changes.
        /// </summary>
        private LIST registeredTarget = null;
        #endregion


        #region Properties
        public LIST Target
        {
            get { return target; }
            set
            {
                // Setting the same list is ignored; a new list is only wired up while active and
                // enabled.
                if (value == target)
                    return;

                target = value;
                if (isActiveAndEnabled)
                    StartListening();
            }
        }
        #endregion

        #region Unity Methods
        private void Awake()
        {
            selector = GetComponent<ItemsSelectorBase<ITEM, EVENT>>();
        }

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
            // Unsubscribing first keeps a repeated start from attaching OnListRefreshed twice.
            StopListening();

            if (target != null)
            {
                target.ValueChangeEvent.AddListener(OnListRefreshed);
                registeredTarget = target;

                RegisterInSelectables();
            }
        }

        private void StopListening()
        {
            if (registeredTarget != null)
            {
                registeredTarget.ValueChangeEvent.RemoveListener(OnListRefreshed);
                registeredTarget = null;
            }
        }

        private void RegisterInSelectables()
        {
            if (target != null && selector != null)
            {
                var displayers = target.Displayers;
                foreach(var displayer in displayers)
                {
                    SelectableItem<ITEM, EVENT, DISPLAYER> selectable = displayer.GetComponent<SelectableItem<ITEM, EVENT, DISPLAYER>>();
                    // Displayers without a SelectableItem are skipped.
                    if (selectable != null)
                        selectable.Selector = selector;
                }
            }
        }
        #endregion
        
        #region Event Callbacks
        public void OnListRefreshed()
        {
            RegisterInSelectables();
        }
        #endregion
    }
}
