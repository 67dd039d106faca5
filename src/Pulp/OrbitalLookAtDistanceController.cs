/*
 * Changes an OrbitalLookAt's distance only within minDistance and maxDistance, and with no target
 * both methods do nothing. Example: distance 95 plus delta 10 with max 100 gives 100.
 */
using UnityEngine;

namespace Pulp
{
    public class OrbitalLookAtDistanceController : MonoBehaviour 
    {
        [SerializeField] OrbitalLookAt target = null;
        [SerializeField] float minDistance = 0;
        [SerializeField] float maxDistance = 100;

        public void IncrementDistance(float delta)
        {
            if (target != null)
                target.Distance = Mathf.Clamp(target.Distance + delta, minDistance, maxDistance);
        }

        public void SetDistance(float value)
        {
            if (target != null)
                target.Distance = Mathf.Clamp(value, minDistance, maxDistance);
        }
    }
}
