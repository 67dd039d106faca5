/*
 * Static entry point that turns game events into JSON analytics messages. Every public call first
 * runs Initialize, which loads the AnalyticsConfig resource once, builds the application block and
 * creates an AnalyticsSender that survives scene loads. CreateSession and CloseSession bracket a
 * session whose JSON is attached to every later message. Each message carries the application, the
 * open session if any, the action name, the time and optional data, and is handed to the sender's
 * queue.
 */
using System;
using SimpleJSON;
using UnityEngine;

public static class Analytics
{
    public enum Action
    {
        CreateSession,
        CloseSession,
        Log
    }

    private static AnalyticsConfig config = null;
    private static AnalyticsSender sender = null;

    private static JSONObject application = null;
    private static JSONObject session = null;

    /// <summary>
    /// Returns whether analytics is enabled. When the asset is missing, config stays null, so each
    /// later call tries the load again and returns false.
    /// </summary>
    public static bool Initialize()
    {
        // Don't do anything if intialize has already been run
        if (config != null)
            return config.IsEnabled;

        config = Resources.Load<AnalyticsConfig>("AnalyticsConfig");

        // Init config stuff
        if (config != null)
        {
            // Create the sender for sending things
            sender = new GameObject("AnalyticsRequestExecutor").AddComponent<AnalyticsSender>();
            sender.Initialize(config);
            GameObject.DontDestroyOnLoad(sender.gameObject);

            application = config.GetApplicationJson();
            return config.IsEnabled;
        }
        else
        {
            Debug.LogError("[Analytics] Cannot find configuration asset 'Resources/AnalyticsApplicationConfig'");
            return false;
        }
    }

    public static void CreateSession(JSONObject sessionData)
    {
        if (!Initialize())
        {
            return;
        }

        // An open session is closed first, so its CloseSession message is queued before the new
        // CreateSession one.
        if (session != null)
        {
            Debug.LogError("[Analytics] OpenSession called while session already open. This will force the previous session to close.");
            CloseSession();
        }

        if (sessionData == null)
            sessionData = new JSONObject();

        // The caller's object itself gains a GUID id when it has none.
        if (!sessionData.ContainsKey("id"))
            sessionData["id"] = GenerateSessionId();

        session = sessionData;
        Log(Action.CreateSession);
    }

    public static void CloseSession()
    {
        if (!Initialize())
        {
            return;
        }

        if (session != null)
        {
            Log(Action.CloseSession);
            session = null;
        }
    }

    public static void Log(JSONNode data)
    {
        if (!Initialize())
        {
            return;
        }

        // Without a session, data is dropped unless allowLoggingWithoutSession is set.
        if (session != null || config.allowLoggingWithoutSession)
        {
            Log(Action.Log, data);
        }
    }

    private static string GenerateSessionId()
    {
        return Guid.NewGuid().ToString();
    }

    private static void Log(Action action, JSONNode data = null)
    {
        JSONObject message = new JSONObject();
        message["application"] = application;
        if (session != null)
            message["session"] = session;
        message["action"] = action.ToString();
        message["time"] = new JSONData(DateTimeUtils.ToUtcEpochTime(DateTime.UtcNow));
        if (data != null)
            message["data"] = data;

        sender.Enqueue(message);
    }
}
