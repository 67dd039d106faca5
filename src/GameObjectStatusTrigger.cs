/*
 * Re-exposes the component's Unity lifecycle callbacks as inspector events. Awake, then OnEnable,
 * then Start run on first activation. OnEnable and OnDisable repeat on each toggle, and OnDisable
 * runs before OnDestroy.
 */
using UnityEngine;
using UnityEngine.Events;

public class GameObjectStatusTrigger : MonoBehaviour
{
  public UnityEvent onAwake = new UnityEvent();
  public UnityEvent onStart = new UnityEvent();
  public UnityEvent onEnable = new UnityEvent();
  public UnityEvent onDisable = new UnityEvent();
  public UnityEvent onDestroy = new UnityEvent();

  private void Awake()
    {
        this.onAwake.Invoke();
    }

  private void Start()
    {
        this.onStart.Invoke();
    }

  private void OnEnable()
    {
        this.onEnable.Invoke();
    }

  private void OnDisable()
    {
        this.onDisable.Invoke();
    }

  private void OnDestroy()
    {
        this.onDestroy.Invoke();
    }
}
