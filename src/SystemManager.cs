/*
 * Publishes itself as the static instance in Awake, holds a canvas prefab reference, and keeps the
 * device screen from sleeping.
 */
using UnityEngine;

public class SystemManager : MonoBehaviour
{
    public static SystemManager instance;

    public GameObject canvasRTPrefab;

    void Awake()
    {
        instance = this;

        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }
}
