/*
 * Fires onInvoke after a number of frames, and each call runs its own coroutine.
 */
using UnityEngine;
using UnityEngine.Events;

public class DelayedFrameTrigger : MonoBehaviour
{
  public int defaultFrameDelay = 1;
  public UnityEvent onInvoke = new UnityEvent();

  //======================================================

  public void Invoke()
    {
        Invoke(this.defaultFrameDelay);
    }

  public void Invoke(float frameDelay)
    {
        StartCoroutine(this.InvokeCoroutine(frameDelay));
    }

  private System.Collections.IEnumerator InvokeCoroutine(float delay)
    {
        // The delay is truncated to an int. Delay 1 gives frameCount 0, one yield, and firing next
        // frame; delay 0 or less skips the loop and fires during the call itself.
        int frameCount = (int)delay - 1;

        while (frameCount >= 0)
        {
            yield return null;

            frameCount--;
        }

        this.onInvoke.Invoke();
    }
}
