/*
 * Relays the four parameter-change events of a BorderBlurSvoProcess through its own UnityEvents,
 * so scene objects can bind to this component instead of the process. Subscription follows the
 * component's enabled state: OnEnable and the Process setter call StartListening, and OnDisable
 * calls StopListening. The registeredProcess field remembers which instance currently holds the
 * handlers, so a replaced target is still unsubscribed from the right object.
 */
using UnityEngine;

public class BorderBlurSvoProcessParamsListener : MonoBehaviour {

    [Header("Target")]
    [SerializeField]
    private BorderBlurSvoProcess process;
    /// <summary>
    /// The instance the handlers are actually attached to; it can differ from process after the
    /// setter runs while the component is inactive.
    /// </summary>
    private BorderBlurSvoProcess registeredProcess;

    [Header("Events")]
    public IntEvent onIterationsChanged = new IntEvent();
    public FloatEvent onRadiusChanged = new FloatEvent();
    public BoolEvent onRadiusInVoxelsChanged = new BoolEvent();
    public FloatEvent onStrengthChanged = new FloatEvent();

    public BorderBlurSvoProcess Process {
        get { return process; }
        set {
            // Assigning the same process returns early, so there is no redundant unsubscribe and
            // resubscribe and no repeated push of the current values. While inactive only the
            // field changes, and OnEnable does the wiring later.
            if (value == process) { return; }
            process = value;
            if (isActiveAndEnabled) { StartListening(); }
        }
    }

    private void OnValidate() {
    }

    private void OnEnable() {
        StartListening();
    }

    private void OnDisable() {
        StopListening();
    }

    private void StartListening() {
        // Detaching first means repeated calls never stack duplicate handlers on the same process.
        StopListening();

        if (process != null) {

            process.onIterationsChanged.AddListener(OnIterationsChanged);
            process.onRadiusChanged.AddListener(OnRadiusChanged);
            process.onRadiusInVoxelsChanged.AddListener(OnRadiusInVoxelsChanged);
            process.onStrengthChanged.AddListener(OnStrengthChanged);

            registeredProcess = process;

            // Pushes the current values at once, so listeners start in sync instead of waiting for
            // the next change.
            OnIterationsChanged(process.Iterations);
            OnRadiusChanged(process.Radius);
            OnRadiusInVoxelsChanged(process.RadiusInVoxels);
            OnStrengthChanged(process.Strength);
        }
    }

    private void StopListening() {
        if (registeredProcess != null) {

            registeredProcess.onIterationsChanged.RemoveListener(OnIterationsChanged);
            registeredProcess.onRadiusChanged.RemoveListener(OnRadiusChanged);
            registeredProcess.onRadiusInVoxelsChanged.RemoveListener(OnRadiusInVoxelsChanged);
            registeredProcess.onStrengthChanged.RemoveListener(OnStrengthChanged);

            registeredProcess = null;
        }
    }

    public void OnIterationsChanged(int iterations) {
        onIterationsChanged.Invoke(iterations);
    }
    public void OnRadiusChanged(float radius) {
        onRadiusChanged.Invoke(radius);
    }
    public void OnRadiusInVoxelsChanged(bool radiusInVoxels) {
        onRadiusInVoxelsChanged.Invoke(radiusInVoxels);
    }
    public void OnStrengthChanged(float strength) {
        onStrengthChanged.Invoke(strength);
    }
}
