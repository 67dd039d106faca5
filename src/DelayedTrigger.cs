/*
 * Fires onInvoke after a delay in seconds, measured in scaled game time or in real time. Each call
 * runs its own coroutine, and disabling the component cancels every pending one.
 */
using UnityEngine;
using UnityEngine.Events;

public class DelayedTrigger : MonoBehaviour
{
  public bool ignoreTimeScale = false;
  public float defaultDelay = 1;
  public UnityEvent onInvoke = new UnityEvent();

  //======================================================

  public void Invoke()
    {
        Invoke(this.defaultDelay);
    }

  public void Invoke(float delay)
    {
        StartCoroutine(this.InvokeCoroutine(delay));
    }

  void OnDisable()
    {
        StopAllCoroutines();
    }

  private System.Collections.IEnumerator InvokeCoroutine(float delay)
    {
        if (this.ignoreTimeScale)
        {
            // Real time is polled each frame against realtimeSinceStartup, so this wait still ends
            // when Time.timeScale is 0, where WaitForSeconds would stall.
            float endTime = Time.realtimeSinceStartup + delay;

            while (Time.realtimeSinceStartup < endTime)
            {
                yield return null;
            }
        }
        else
        {
            yield return new WaitForSeconds(delay);
        }

        this.onInvoke.Invoke();
    }
}
