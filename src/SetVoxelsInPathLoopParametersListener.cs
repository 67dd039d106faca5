/*
 * Relays the radius settings of a SetVoxelsInPathLoopSvoProcess through its own onRadiusChange and
 * onRadiusInVoxelsChange events, so other objects can bind to this component instead of to the
 * process. While enabled, it subscribes to the target's events and pushes the current values once
 * on subscribing.
 */
using UnityEngine;

public class SetVoxelsInPathLoopParametersListener : MonoBehaviour
{
    #region Parameters
    [Header("Target")]
    [SerializeField]
    private SetVoxelsInPathLoopSvoProcess target;

    /// <summary>
    /// Remembers which process is actually subscribed, so StopListening unhooks it even after
    /// target has been replaced.
    /// </summary>
    [System.NonSerialized]
    private SetVoxelsInPathLoopSvoProcess registeredTarget;

    public SetVoxelsInPathLoopSvoProcess Target
    {
        get { return target; }
        set
        {
            if (value == target)
                return;
            target = value;
            // While disabled only the field changes, and OnEnable subscribes later.
            if (isActiveAndEnabled)
                StartListening();
        }
    }
    #endregion

    #region Events

    [Header("Events")]
    public FloatEvent onRadiusChange = new FloatEvent();
    public BoolEvent onRadiusInVoxelsChange = new BoolEvent();

    #endregion

    #region MonoBehaviour functions

    private void OnValidate()
    {
    }

    private void OnEnable()
    {
        StartListening();
    }

    private void OnDisable()
    {
        StopListening();
    }

    #endregion

    #region Private functions

    private void StartListening()
    {
        // Unsubscribing first means switching targets never leaves this component hooked to two
        // processes.
        StopListening();
        if (target != null)
        {
            target.onRadiusChange.AddListener(OnRadiusChange);
            target.onRadiusInVoxelsChange.AddListener(OnRadiusInVoxelsChange);
            registeredTarget = target;
            // Sending the current values right away lets listeners start in sync instead of
            // waiting for the next change.
            OnRadiusChange(target.Radius);
            OnRadiusInVoxelsChange(target.RadiusInVoxels);
        }
    }

    private void StopListening()
    {
        if (registeredTarget != null)
        {
            registeredTarget.onRadiusChange.RemoveListener(OnRadiusChange);
            registeredTarget.onRadiusInVoxelsChange.RemoveListener(OnRadiusInVoxelsChange);
            registeredTarget = null;
        }
    }

    #endregion

    #region Public functions

    public void OnRadiusChange(float radius)
    {
        onRadiusChange.Invoke(radius);
    }

    public void OnRadiusInVoxelsChange(bool radiusInVoxels)
    {
        onRadiusInVoxelsChange.Invoke(radiusInVoxels);
    }

    #endregion
}
