/*
 * Repeatedly flips a boolean between on and off while the component is enabled. Each phase fires
 * onOn or onOff first, then waits that phase's duration before flipping.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class AlternateSwitchTrigger : MonoBehaviour
{
  public bool isOn = false;
  public float onDuration = 1f;
  public float offDuration = 1f;

  public UnityEvent onOn = new UnityEvent();
  public UnityEvent onOff = new UnityEvent();

  private IEnumerator coroutine;

  //======================================================

  void OnEnable()
    {
    // Each enable starts a new loop from whatever isOn currently holds, so the event for that
    // state fires right away.
    StartCoroutine(this.coroutine = this.Alternate());
    }

  void OnDisable()
    {
        if (this.coroutine != null)
        {
            StopCoroutine(this.coroutine);
        }
    }

  IEnumerator Alternate()
    {
        while (true)
        {
            if (this.isOn)
            {
                this.onOn.Invoke();
            }
            else
            {
                this.onOff.Invoke();
            }

            // The wait uses the current state's duration. With onDuration 2 and offDuration 1, the
            // cycle is on for 2 s and off for 1 s.
            yield return new WaitForSeconds(this.isOn ? this.onDuration : this.offDuration);

            this.isOn = !this.isOn;
        }
    }
}
