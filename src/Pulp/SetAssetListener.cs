/*
 * A component that relays a set asset's onItemAdded and onItemRemoved events to its own events of
 * the same type while it is enabled. registeredTarget records the set that holds its handlers, so
 * disabling it or assigning a new Target while enabled unsubscribes from the right asset.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Pulp
{
    public abstract class SetAssetListener<ITEM, EVENT, SET> : MonoBehaviour
        where EVENT : UnityEvent<ITEM>, new()
        where SET : SetAsset<ITEM, EVENT>
    {
        [Header("Target")]
        [SerializeField] SET target;
        SET registeredTarget;

        [Header("Events")]
        public EVENT onItemAdded = new EVENT();
        public EVENT onItemRemoved = new EVENT();

        public SET Target
        {
            get { return target; }
            set
            {
                if ( value == target )
                    return;

                target = value;
                // While disabled only the field changes; OnEnable subscribes later.
                if ( isActiveAndEnabled )
                    StartListening();
            }
        }

        void OnValidate()
        {

        }

        void OnEnable() { StartListening(); }
        void OnDisable() { StopListening(); }

        void StartListening()
        {
            // Unsubscribing first means a repeated call, even for the same target, never leaves
            // each handler added twice.
            StopListening();

            if ( target != null )
            {
                // Nothing is replayed: items already in the set when listening starts produce no
                // onItemAdded here.
                target.onItemAdded.AddListener(OnItemAdded);
                target.onItemRemoved.AddListener(OnItemRemoved);
                registeredTarget = target;
            }
        }

        void StopListening()
        {
            if ( registeredTarget != null )
            {
                registeredTarget.onItemAdded.RemoveListener(OnItemAdded);
                registeredTarget.onItemRemoved.RemoveListener(OnItemRemoved);
                registeredTarget = null;
            }
        }

        public void OnItemAdded( ITEM arg0 )
        {
            onItemAdded.Invoke(arg0);
        }

        public void OnItemRemoved( ITEM item )
        {
            onItemRemoved.Invoke(item);
        }
    }
}
