/*
 * Writes ENABLE or DISABLE to the console as this object toggles.
 */
using UnityEngine;

public class DebugLog : MonoBehaviour
{
    void OnEnable()
    {
        Debug.Log("ENABLE");
    }
    void OnDisable()
    {
        Debug.Log("DISABLE");
    }
}
