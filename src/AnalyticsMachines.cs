/*
 * Logs which machine the user rotates to or zooms on, sending a one-key JSON object that carries
 * the name of the MachineBehaviour on the same GameObject.
 */
using SimpleJSON;
using UnityEngine;

public class AnalyticsMachines : MonoBehaviour
{
    private MachineBehaviour machine;
    private void Start()
    {
        // Cached once, so both logging methods expect a MachineBehaviour on this GameObject.
        machine = GetComponent<MachineBehaviour>();
    }
    public void RotateToMachine()
    {
        JSONObject data = new JSONObject();
        data["rotateTo"] = machine.machineName;
        Analytics.Log(data);
    }
    public void ZoomOnMachine()
    {
        JSONObject data = new JSONObject();
        data["zoomOn"] = machine.machineName;
        Analytics.Log(data);
    }
}
