using System.Collections;
using UnityEngine;

public static class CoroutineUtils
{
    /// <summary>
    /// A coroutine that waits for the given number of seconds in real time.
    /// </summary>
    public static Coroutine WaitForRealSeconds(this MonoBehaviour c,float seconds)
    {
        return c.StartCoroutine(DoWaitForRealSeconds(c,seconds));
    }
    private static IEnumerator DoWaitForRealSeconds(MonoBehaviour c,float seconds)
    {
        // Ends by real time, so the wait ignores Time.timeScale and still finishes when the game
        // is paused at timeScale 0.
        float end = Time.realtimeSinceStartup + seconds;
        while(Time.realtimeSinceStartup<end)
        {
            yield return null;
        }
    }
}
