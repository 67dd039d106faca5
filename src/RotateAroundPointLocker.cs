using UnityEngine;
using UnityEngine.Events;

// Keep the orbit of the game object around a point with the setting of its distance to the target
public class RotateAroundPointLocker : MonoBehaviour
{
    /// <summary>
    /// Must be set, and its Target must also be set, for Lock to work.
    /// </summary>
    public OrbitalLookAt target; // the component on which are performed the distance and target changes

    public bool dontModifyInactiveTarget = true; // if true, nothing happened if the target is inactive

    public Vector3Event onLock = new Vector3Event(); // executed when the locker is enabled, once the changes are done
    public UnityEvent onUnlock = new UnityEvent(); // executed the changes are cancelled, just before restoring the previous distance

    bool locked;
    float initialDistance;
    Vector3 lockPoint;

    // Locks the target target's position to target and set its distance to the target to the current distance
    public void Lock(Vector3 point)
    {
        if (dontModifyInactiveTarget && !target.isActiveAndEnabled)
            return;

        // Only the first Lock stores the distance, so repeated Locks still restore to the distance
        // from before locking.
        if (!locked)
        {
            locked = true;
            initialDistance = target.Distance;
        }

        target.Target.position = point;
        // Moves the pivot to the point, then recomputes the distance so the object itself does not
        // move.
        target.UseCurrentDistance();

        onLock.Invoke(point);
    }

    // Restores the distance to the initial value and unlock the component				
    public void Unlock()
    {
        if (dontModifyInactiveTarget && !target.isActiveAndEnabled)
            return;

        if (locked)
        {
            locked = false;
            // Moves the pivot back along the view so that the restored distance leaves the object
            // in place.
            target.SetDistanceMoveTarget(initialDistance);
            onUnlock.Invoke();
        }
    }
}
