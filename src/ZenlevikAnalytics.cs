/*
 * Sends usage events through Analytics and manages its sessions. Creating or closing a session and
 * each LogAction call reset a shared timestamp taken from Time.realtimeSinceStartup, so LogAction
 * can report how long the user was idle. The instance methods each log a single-key object and
 * neither read nor update that timestamp.
 */
using SimpleJSON;
using UnityEngine;

public class ZenlevikAnalytics : MonoBehaviour
{
    public static ZenlevikAnalytics instance = null;
    /// <summary>
    /// Static, so idle time is shared across all callers and scenes for the process lifetime.
    /// </summary>
    private static float lastActionTime;

    private void Awake()
    {
        instance = this;
    }

    public static void CreateSession()
    {
        lastActionTime = Time.realtimeSinceStartup;
        Analytics.CreateSession(null);
    }
    public static void CloseSession()
    {
        lastActionTime = Time.realtimeSinceStartup;
        Analytics.CloseSession();
    }

    public static void LogAction(string action)
    {
        LogAction(action, new JSONObject());
    }

    /// <summary>
    /// Adds action and idleDuration keys to the caller's message, then restarts the idle clock.
    /// Example: if the previous action was at 10.0 s and this one at 13.5 s, idleDuration is 3.5.
    /// With no session or action yet, lastActionTime is 0, so idleDuration is the time since
    /// startup.
    /// </summary>
    public static void LogAction(string action, JSONObject message)
    {
        float time = Time.realtimeSinceStartup;
        message["action"] = action;
        message["idleDuration"] = new JSONData(time - lastActionTime);
        lastActionTime = time;
        Analytics.Log(message);
    }

    public void RotateToMachine(string machineName)
    {
        JSONObject data = new JSONObject();
        data["rotateTo"] = machineName;
        Analytics.Log(data);
    }
    public void ZoomOn(string name)
    {
        JSONObject data = new JSONObject();
        data["zoomOn"] = name;
        Analytics.Log(data);
    }

    public void ReturnTo(string returnto)
    {
        JSONObject data = new JSONObject();
        data["returnButton"] = returnto;
        Analytics.Log(data);
    }
	
    public void OpenLink(string url)
    {
        JSONObject data = new JSONObject();
        data["openLink"] = url;
        Analytics.Log(data);
    }

    public void LockPanel(string action)
    {
        JSONObject data = new JSONObject();
        data["lockPanel"] = action;
        Analytics.Log(data);
    }

    public void LockViewOn(string name)
    {
        JSONObject data = new JSONObject();
        data["lockView"] = name;
        Analytics.Log(data);
    }
}
