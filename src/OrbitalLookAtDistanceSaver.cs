using UnityEngine;

// Allows to save or restore the distance from the target of an OrbitalLookAt component
public class OrbitalLookAtDistanceSaver : MonoBehaviour
{
    /// <summary>
    /// Must be set before any method is called, since none of them check for null.
    /// </summary>
    public OrbitalLookAt target;

    /// <summary>
    /// Holds 0 until something is saved.
    /// </summary>
    float savedDistance;

    // Saves the target distance
    public void SaveDistance()
    {
        savedDistance = target.Distance;
    }

    // Restores the saved distance and move put the game object at it
    public void RestoreDistance()
    {
        target.Distance = savedDistance;
    }

    // Restores the saved distance and move the target (OrbitalLook's target) to conserve the same target position for the game object
    public void RestoreDistanceMoveLookedTarget()
    {
        target.SetDistanceMoveTarget(savedDistance);
    }

    // Sets the distance and target and save the old distance
    public void SetDistanceSaveOld(float newDistance)
    {
        savedDistance = target.Distance;
        target.Distance = newDistance;
    }

    // Sets the distance and target to match the game object

    public void UseCurrentDistanceSaveOld()
    {
        savedDistance = target.Distance;
        // If target has no Target, UseCurrentDistance leaves the distance unchanged, but the old
        // value is still saved.
        target.UseCurrentDistance();
    }
}
