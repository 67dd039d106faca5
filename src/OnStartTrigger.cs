/*
 * Fires onStart once, from Unity's Start callback, before the component's first Update.
 */
using UnityEngine;
using UnityEngine.Events;

public class OnStartTrigger : MonoBehaviour
{
  public UnityEvent onStart = new UnityEvent();

  //======================================================

  private void Start()
    {
    onStart.Invoke();
    }
}
