/*
 * A component that forwards a BoolAsset's change notifications to its own BoolEvent, passing the
 * current value. It subscribes in OnEnable and unsubscribes in OnDisable. registeredTarget records
 * which asset currently holds the subscription, so assigning a new Target while enabled moves the
 * subscription from the old asset to the new one.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Pulp
{
    public class BoolAssetListener : MonoBehaviour
    {
        [Header("Target")]
        [SerializeField] BoolAsset target;
        BoolAsset registeredTarget;

        [Header("Events")]
        public BoolEvent onValueChange = new BoolEvent();

        public BoolAsset Target
        {
            get { return target; }
            set
            {
                if ( value == target )
                    return;

                target = value;
                // While disabled only the field changes; OnEnable subscribes later.
                if ( isActiveAndEnabled )
                {
                    StartListening();
                }
            }
        }

        void OnValidate()
        {

        }

        void OnEnable() { StartListening(); }
        void OnDisable() { StopListening(); }

        void StartListening()
        {
            // Returning early when already registered keeps the handler from being added twice to
            // the same asset.
            if ( target == registeredTarget )
                return;

            StopListening();

            if ( target != null )
            {
                target.onValueChange.AddListener(OnValueChange);
                registeredTarget = target;
                // The handler fires once right after subscribing, so receivers get the current
                // value at once instead of waiting for the next change.
                OnValueChange();
            }
        }

        void StopListening()
        {
            if ( registeredTarget != null )
            {
                registeredTarget.onValueChange.RemoveListener(OnValueChange);
                registeredTarget = null;
            }
        }


        private void OnValueChange()
        {
            onValueChange.Invoke(target.Value);
        }
    }
}
