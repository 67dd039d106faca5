/*
 * Relays a LaravelPassportLogin's login-success and invalid-credentials events to this component's
 * own UnityEvents. It subscribes only while enabled. The target can be swapped at runtime without
 * leaving listeners on the old one, because registeredTarget records which object actually holds
 * the subscription.
 */
using UnityEngine;
using UnityEngine.Events;

using Pulp;

public class LaravelLoginListener : MonoBehaviour
{
    [Header("Target")]
    [SerializeField]
    private Pulp.Laravel.LaravelPassportLogin target;
    /// <summary>
    /// The object currently subscribed to, which can differ from target. StopListening unsubscribes
    /// this one rather than the new value.
    /// </summary>
    private Pulp.Laravel.LaravelPassportLogin registeredTarget;

    [Header("Events")]
    public UnityEvent onLoggedIn = new UnityEvent();
    public UnityEvent onInvalidCredentials = new UnityEvent();

    public Pulp.Laravel.LaravelPassportLogin Target
    {
        get { return target; }
        set
        {
            // Assigning the same target is a no-op, so an enabled listener is not resubscribed
            // needlessly.
            if (value == target)
            {
                return;
            }

            target = value;

            // While disabled only the field changes. OnEnable performs the subscription later.
            if (isActiveAndEnabled)
            {
                StartListening();
            }
        }
    }

    void OnValidate()
    {
    }

    void OnEnable()
    {
        StartListening();
    }

    void OnDisable()
    {
        StopListening();
    }

    void StartListening()
    {
        // Clears any earlier subscription first, so a target is never subscribed twice and an old
        // target is released when the target changes.
        StopListening();
        if (target != null)
        {
            target.onLoggedIn.AddListener(OnLoggedIn);
            target.onInvalidCredentials.AddListener(OnInvalidCredentials);
            registeredTarget = target;
        }
    }

    void StopListening()
    {
        if (registeredTarget != null)
        {
            registeredTarget.onLoggedIn.RemoveListener(OnLoggedIn);
            registeredTarget.onInvalidCredentials.RemoveListener(OnInvalidCredentials);
            registeredTarget = null;
        }
    }

    public void OnLoggedIn()
    {
        onLoggedIn.Invoke();
    }

    public void OnInvalidCredentials()
    {
        onInvalidCredentials.Invoke();
    }
}
