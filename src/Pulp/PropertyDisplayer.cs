/*
 * Links a component to a DISPLAYER, either the assigned one or the nearest one found upward from
 * this GameObject on enable. It forwards each item that displayer raises to the abstract
 * OnDisplayedItemChange. Refresh pushes the current Item through the same path.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

namespace Pulp
{
    public abstract partial class PropertyDisplayer<ITEM, EVENT, DISPLAYER> : MonoBehaviour
        where EVENT : UnityEvent<ITEM>, new()
        where DISPLAYER : ItemDisplayer<ITEM, EVENT>
    {
        public DISPLAYER ItemDisplayer
        {
            get
            {
                return itemDisplayer;
            }
        }

        [Header("Item Displayer (Set 'None' to use the parent one)")]
        [SerializeField]
        [FormerlySerializedAs("parentDisplayer")]
        private DISPLAYER itemDisplayer;

        #region ProtectedFunctions
        #region ToOverride
        protected virtual void OnValidate()
        {
            // Runs only in play mode, on inspector edits.
            if (Application.isPlaying && isActiveAndEnabled)
            {
                Refresh();
            }
        }
        protected virtual void OnEnable()
        {
            if (itemDisplayer == null)
            {
                // GetComponentInParent also searches this GameObject. The result stays in the
                // field for later enables.
                itemDisplayer = GetComponentInParent<DISPLAYER>();
            }

            if (itemDisplayer != null)
            {
                itemDisplayer.onDisplayedItemChange.AddListener(OnDisplayedItemChange);
            }

            // Runs even without a displayer, bringing the display up to date without waiting for
            // an event.
            Refresh();
        }
        protected virtual void OnDisable()
        {
            if (itemDisplayer != null)
            {
                itemDisplayer.onDisplayedItemChange.RemoveListener(OnDisplayedItemChange);
            }
        }
        #endregion ToOverride
        protected abstract void OnDisplayedItemChange(ITEM item);

        public virtual void Refresh()
        {
            OnDisplayedItemChange(Item);
        }
        #endregion ProtectedFunctions
    }
}
