/*
 * Fires onDisable whenever the component is disabled, in edit mode as well as play mode, because
 * of ExecuteInEditMode.
 */
using UnityEngine;
using UnityEngine.Events;

[ExecuteInEditMode]
public class OnDisableTrigger : MonoBehaviour
{
  public UnityEvent onDisable = new UnityEvent();

  //======================================================

  private void OnDisable()
    {
    onDisable.Invoke();
    }
}
