/*
 * Forwards a process's progress and done events through this component's own UnityEvents. The
 * handlers are attached while the component is enabled and moved when the Process property
 * changes. registeredProcess records where the handlers are, so they are removed from the right
 * instance even if the target changed while the component was inactive.
 */
using UnityEngine;

public class SvoProcessListener : MonoBehaviour {

    [Header("Target")]
    [SerializeField]
    private SvoProcess process;
    private SvoProcess registeredProcess;

    [Header("Events")]
    public FloatEvent onProgress = new FloatEvent();
    public SvoEvent onProcessDone = new SvoEvent();

    public SvoProcess Process {
        get { return process; }
        set {
            // Assigning the same process again is ignored; when the component is inactive only the
            // field changes, and OnEnable attaches the handlers later.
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
        // Clearing first keeps handlers from being added twice to the same process.
        StopListening();

        if (process != null) {

            process.onProgress.AddListener(OnProgress);
            process.onProcessDone.AddListener(OnProcessDone);

            registeredProcess = process;
        }
    }

    private void StopListening() {
        if (registeredProcess != null) {

            registeredProcess.onProgress.RemoveListener(OnProgress);
            registeredProcess.onProcessDone.RemoveListener(OnProcessDone);

            registeredProcess = null;
        }
    }

    public void OnProgress(float progress) {
        onProgress.Invoke(progress);
    }

    public void OnProcessDone(SparseVoxelOctree svo) {
        onProcessDone.Invoke(svo);
    }
}
