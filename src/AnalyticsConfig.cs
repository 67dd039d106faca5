/*
 * ScriptableObject asset, created from the asset menu, holding what Analytics and AnalyticsSender
 * read: the application identity, flags for extra application properties, the ordered endpoints,
 * the retry interval and the prefix for the PlayerPrefs buffer keys. GetApplicationJson turns it
 * into the application block attached to every message.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using HeavyDutyInspector;
using UnityEngine;

[CreateAssetMenu]
public class AnalyticsConfig : ScriptableObject
{
    public enum LogMode
    {
        DontLog = 0,
        LogToServer = 1,
        LogToConsole = 2,
        /// <summary>
        /// Flags value: LogToServer 1 combined with LogToConsole 2 gives 3.
        /// </summary>
        LogToConsoleAndServer = LogToServer | LogToConsole
    }

    [Serializable]
    public struct AdditionalProperty
    {
        public string name;
        public string value;
    }

    /// <summary>
    /// One endpoint. The message bytes are encrypted with encryption, optionally Base64-encoded,
    /// and posted as form field paramName to url.
    /// </summary>
    [Serializable]
    public struct Logger
    {
        public string url;
        public string paramName;
        public Encryption encryption;
        public bool encodeBase64;
    }

    public bool allowLoggingWithoutSession = false;

    [Header("Required properties")]
    public string client;

    public string applicationName;

    [Header("Additional static properties")]
    public List<AdditionalProperty> additionalProperties;

    [Header("Loggers (ordered by decreasing priority)")]
    public Logger mainLogger;
    public Logger[] failoverLoggers;

    [Header("Logging")]
	public bool enabled = true;
    public LogMode editorMode = LogMode.LogToConsole;

    /// <summary>
    /// Analytics.Initialize returns this, so clearing enabled makes every public Analytics call
    /// return early.
    /// </summary>
    public bool IsEnabled { get	{ return enabled; } }
	public bool LogToServer	{ get { return enabled; } }
	public bool LogToConsole { get { return false; } }

    [Header("Additional dynamic properties")]
    public bool version = true;
    public bool bundleCacheId = true;
    public bool platform = true;
    public bool geolocation = true;
    public float onFailureRetryInterval = 10.0f;

    [Header("Buffer Configuration")]
    public string playerPrefsPrefix = "AnalyticsBuffer_";

    public JSONObject GetApplicationJson()
    {
        JSONObject app = new JSONObject();
        app["name"] = applicationName;
        app["client"] = client;
        if (version)
        {
            app["version"] = string.Format("{0}.{1}.{2}", BuildVersion.MajorVersion, BuildVersion.MinorVersion, BuildVersion.CurrentBuildVersion);
        }
        if (platform)
        {
            app["platform"] = Application.platform.ToString();
        }
        if (bundleCacheId)
        {
            app["bundleCacheId"] = BundleCacheID.ID.ToString();
        }

        // Additional properties are written last, so one that shares a key such as name, client or
        // version replaces that value.
        foreach (var ap in additionalProperties)
        {
            app[ap.name] = ap.value;
        }

        return app;
    }
}
