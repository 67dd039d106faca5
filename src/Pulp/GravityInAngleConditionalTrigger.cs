/*
 * Checks whether gravity from a chosen or the default GravityProvider lies within maxDeltaDegrees
 * of a reference direction, and Invoke raises the matching event.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Pulp 
{
    public class GravityInAngleConditionalTrigger : MonoBehaviour 
    {

        // Parameters
        [Header("GravityProvider (Set 'None' to use the default one)")]
        [SerializeField] GravityProvider gravityProvider = null;

        [Header("Angle")]
        [SerializeField] Vector3 reference = Vector3.down;
        [SerializeField] float maxDeltaDegrees = 10;

        // Events
        [Header("Events")]
        public UnityEvent onIsInAngle = new UnityEvent();
        public UnityEvent onIsNotInAngle = new UnityEvent();

        // Public methods

        public void Invoke() 
        {
            if (IsGravityInAngle()) 
            {
                onIsInAngle.Invoke();
            } 
            else 
            {
                onIsNotInAngle.Invoke();
            }
        }

        public bool IsGravityInAngle() 
        {
            // Falls back to the static default when no provider is assigned.
            return IsInAngle(gravityProvider != null ? gravityProvider.Gravity : GravityProvider.DefaultGravity);
        }

        public bool IsInAngle(Vector3 direction) 
        {
            // Vector3.Angle ignores length: for reference down and direction (0, -1, 0.1) the
            // angle is about 5.7°, inside the default 10°.
            return Vector3.Angle(reference, direction) <= maxDeltaDegrees;
        }

    }
}
