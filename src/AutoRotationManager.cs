/*
 * Runs a single restartable idle timer. StartWaiting cancels any pending countdown and starts a
 * new one. When secondBeforeRotation seconds pass, the countdown starts the AutoRotation component
 * on the object MachineManager reports: the zoomed product first, else the zoomed machine, else
 * the circle. StopWaiting cancels the countdown, and Awake publishes this component as the static
 * instance.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AutoRotationManager : MonoBehaviour
{
    public static AutoRotationManager instance;

    /// <summary>
    /// Holds the pending countdown so StopWaiting can cancel it; it is null when nothing is
    /// pending.
    /// </summary>
    private IEnumerator waitCoroutine;
    public float secondBeforeRotation = 60f;

    void Awake()
    {
        instance = this;
    }

    public void StartWaiting()
    {
        // Stopping first keeps at most one countdown alive, so each call restarts the full delay.
        StopWaiting();
        waitCoroutine = WaitCountDown();
        StartCoroutine(waitCoroutine);
    }

    public void StopWaiting()
    {
        if (waitCoroutine != null)
        {
            StopCoroutine(waitCoroutine);
            waitCoroutine = null;
        }
    }

    IEnumerator WaitCountDown()
    {
        yield return new WaitForSeconds(secondBeforeRotation);
        if(MachineManager.instance.ProduitZoom)
            MachineManager.instance.SelectedProduitBehaviour.GetComponent<AutoRotation>().StartRotation();
        else if (MachineManager.instance.MachineZoom)
            MachineManager.instance.SelectedMachineBehaviour.GetComponent<AutoRotation>().StartRotation();
        else
            MachineManager.instance.theCircle.GetComponent<AutoRotation>().StartRotation();
    }
}
