/*
 * Moves an OrbitalLookAt closer or farther with the scroll wheel, keeping Distance between minDist
 * and maxDist.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ChangeOrbitalLookAtDistanceOnScroll : MonoBehaviour, IScrollHandler {
    public OrbitalLookAt target;
    public float minDist = 1.0f;
    public float maxDist = 100.0f;
    public float speed = 1.0f;

	public void OnScroll(PointerEventData evt) {
        if (target != null) {
            var multiplierFactor = 1.0f;
            // A positive scroll delta reduces the distance. For example, distance 10, delta 2 and
            // speed 1.5 give 7.
            target.Distance = Mathf.Clamp(
                target.Distance - evt.scrollDelta.y * multiplierFactor * speed,
                minDist, maxDist);
        }
    }
}
