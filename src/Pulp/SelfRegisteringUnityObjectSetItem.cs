/*
 * A component that adds itself to a UnityObjectSet asset while enabled and removes itself when
 * disabled. registeredSet records the set that currently holds it. Changing TargetSet in code, or
 * in the inspector during play, moves the component from the old set to the new one.
 */
using UnityEngine;

namespace Pulp
{
    public class SelfRegisteringUnityObjectSetItem : MonoBehaviour
    {
        [SerializeField]
        private UnityObjectSet targetSet;

        private UnityObjectSet registeredSet;

        public UnityObjectSet TargetSet
        {
            get
            {
                return targetSet;
            }
            set
            {
                if ( value != targetSet )
                {
                    targetSet = value;

                    // Outside play mode only the field changes, and registration waits for
                    // OnEnable.
                    if ( Application.isPlaying && isActiveAndEnabled )
                    {
                        Register();
                    }
                }
            }
        }

        private void OnValidate()
        {
            if ( Application.isPlaying && isActiveAndEnabled )
            {
                Register();
            }
        }

        private void OnEnable()
        {
            Register();
        }
        private void OnDisable()
        {
            Unregister();
        }

        void Register()
        {
            // Leaving the old set before switching keeps the component from staying in two sets at
            // once.
            if ( targetSet != registeredSet )
            {
                Unregister();
                registeredSet = targetSet;
            }

            // Adding again to a set it is already in has no effect, because the set's HashSet
            // ignores duplicates and fires no event.
            if ( registeredSet != null )
            {
                registeredSet.AddItem(this);
            }
        }

        void Unregister()
        {
            if ( registeredSet != null )
            {
                registeredSet.Remove(this);
                registeredSet = null;
            }
        }

    }
}
