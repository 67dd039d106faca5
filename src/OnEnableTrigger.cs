/*
 * Fires onEnable whenever the component is enabled, in edit mode as well as play mode, because of
 * ExecuteInEditMode.
 */
using UnityEngine;
using UnityEngine.Events;

[ExecuteInEditMode]
public class OnEnableTrigger : MonoBehaviour
{
  public UnityEvent onEnable = new UnityEvent();

  //======================================================

  private void OnEnable()
    {
    onEnable.Invoke();
    }
}
