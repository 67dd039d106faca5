/*
 * Persistent FIFO queue of analytics messages kept in PlayerPrefs and delivered by coroutine. Each
 * message is stored under the key prefix plus an index. The prefix plus First and the prefix plus
 * Next hold the oldest unsent index and the next free index, so messages left from an earlier run
 * are sent once Initialize reloads them. A single sending loop posts the message at First, trying
 * each logger in order, until the queue is empty.
 */
using System;
using System.Collections;
using System.Text;
using SimpleJSON;
using HeavyDutyInspector;
using UnityEngine;

public class AnalyticsSender : MonoBehaviour
{
    public float onFailureRetryInterval = 10.0f;
    public StringEvent onMessageSent = new StringEvent();

	public AnalyticsConfig config;
    public AnalyticsConfig.Logger[] loggers;
    public bool geoLocation;

    private int first = 0;
    private int next = 0;
    private bool initialized = false;
    private string playerPrefsPrefix = null;

    private IEnumerator sendAllCoroutine = null;

    public void Initialize(AnalyticsConfig config)
    {
        this.config = config;
        // The main logger comes first, then the failovers. For example, two failovers give three
        // loggers with the main one at index 0.
        int loggerCount = (config.failoverLoggers != null ? config.failoverLoggers.Length : 0) + 1;
        loggers = new AnalyticsConfig.Logger[loggerCount];
        loggers[0] = config.mainLogger;
        for (int i = 1; i < loggerCount; i++)
        {
            loggers[i] = config.failoverLoggers[i - 1];
        }

        playerPrefsPrefix = config.playerPrefsPrefix;
        onFailureRetryInterval = config.onFailureRetryInterval;
		geoLocation = config.geolocation;

        first = PlayerPrefs.GetInt(playerPrefsPrefix + "First", 0);
        next = PlayerPrefs.GetInt(playerPrefsPrefix + "Next", 0);
        initialized = true;

        if (isActiveAndEnabled)
        {
            StartSending();
        }
    }

    public void Enqueue(JSONObject message)
    {
        // StartCoroutine runs the body up to its first yield at once, so the message is stored
        // before Enqueue returns.
        StartCoroutine(EnqueueCoroutine(message));
    }

    private IEnumerator EnqueueCoroutine(JSONObject message)
    {
        // Example: with Next at 4, the message goes under prefix + "4" and Next becomes 5.
        string messagePrefName = playerPrefsPrefix + next;
        ++next;
        PlayerPrefs.SetString(messagePrefName, message.ToString());
        PlayerPrefs.SetInt(playerPrefsPrefix + "Next", next);
        PlayerPrefs.Save();

        if (isActiveAndEnabled)
        {
            StartSending();
        }
        
        yield break;
    }

    void OnEnable()
    {
        StartSending();
    }

    void OnDisable()
    {
        StopSending();
    }

    void StartSending()
    {
        // Only one sending loop runs at a time. The loop clears this field when the queue drains,
        // so a later call starts a new one.
        if (sendAllCoroutine == null)
        {
            StartCoroutine(sendAllCoroutine = SendAllCoroutine());
        }
    }
    
    void StopSending()
    {
        if (sendAllCoroutine != null)
        {
            StopCoroutine(sendAllCoroutine);
            sendAllCoroutine = null;
        }
    }

    IEnumerator SendAllCoroutine()
    {
        // When the sender is added through AddComponent, OnEnable starts this loop before
        // Initialize has set loggers and indices, so it waits one frame at a time.
        while (!initialized)
        {
            yield return null;
        }

        while (first < next)
        {
            yield return StartCoroutine(SendFirstMessageCoroutine());
            yield return null;
        }

        // Both indices go back to zero once every stored message has been sent.
        first = 0;
        next = 0;
        PlayerPrefs.SetInt(playerPrefsPrefix + "First", first);
        PlayerPrefs.SetInt(playerPrefsPrefix + "Next", first);
        sendAllCoroutine = null;
    }

    IEnumerator SendFirstMessageCoroutine()
    {
        bool success = false;
        string messagePrefName = playerPrefsPrefix + first;
        string message = PlayerPrefs.GetString(messagePrefName);

        // A missing or empty entry counts as sent, so the index still advances past it.
        if (string.IsNullOrEmpty(message))
        {
            success = true;
        }
        else
        {
            byte[] messageBytes = Encoding.UTF8.GetBytes(message);
            
            for (int i = 0; i < loggers.Length; ++i)
            {
				byte[] encryptedMessageBytes = loggers[i].encryption.Encrypt(messageBytes);

				WWWForm form = new WWWForm();
                if (loggers[i].encodeBase64)
                {
                    string encryptedMessageEncoded = Convert.ToBase64String(encryptedMessageBytes);
                    form.AddField(loggers[i].paramName, encryptedMessageEncoded);
                }
                else
                {
                    form.AddBinaryData(loggers[i].paramName, encryptedMessageBytes);
                }

                WWW request = new WWW(loggers[i].url, form);
                yield return request;

                // A null error marks success and skips the remaining loggers.
                if (request.error == null)
                {
                    success = true;
                    break;
                }
            }
        }

        if (success)
        {
            PlayerPrefs.DeleteKey(messagePrefName);
            ++first;
            PlayerPrefs.SetInt(playerPrefsPrefix + "First", first);
            PlayerPrefs.Save();

            if (!string.IsNullOrEmpty(message))
            {
                onMessageSent.Invoke(message);
            }
        }
        else
        {
            // When no logger accepted the message, waits onFailureRetryInterval before returning,
            // and the outer loop retries the same index.
            yield return CoroutineUtils.WaitForRealSeconds(this, onFailureRetryInterval);
        }
    }
}
