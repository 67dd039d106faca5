/*
 * Reports the current gravity vector through onUpdate every frame, from the assigned provider or,
 * when none is set, from GravityProvider.Default.
 */
using UnityEngine;

namespace Pulp 
{
    public class GravityTrigger : MonoBehaviour 
    {

        // Parameters
        [Header("Gravity Provider (Set 'None' to use the default one)")]
        [SerializeField] GravityProvider provider = null;

        // Events
        [Header("Events")]
        public Vector3Event onUpdate = new Vector3Event();

        // Properties

        public GravityProvider Provider 
        {
            get { return provider; }
            set { provider = value; }
        }

        public GravityProvider UsedProvider 
        {
            // The fallback is read on each call, so a default set later is picked up.
            get { return provider != null ? provider : GravityProvider.Default; }
        }

        // Service methods

        void Update() 
        {
            onUpdate.Invoke(UsedProvider.Gravity);
        }
    }
}
