/*
 * Base of the octree processes. Process runs the subclass's ApplyTo as a coroutine on the target
 * editor, wrapped in undo bookkeeping and start and done events. In play mode, the target's state
 * is recorded for undo first, the undo manager's mouse-up auto-save is suspended during the run
 * and restored afterwards, and the undo index is advanced when the run is done. The hidden
 * StartCoroutine also lets every process run in edit mode or while disabled, by draining the
 * coroutine synchronously.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class SvoProcess : MonoBehaviour {

    [Header("Target")]
    public UndoableVoxelsEditor target;

    [SerializeField]
    private bool _process;
    [SerializeField]
    private bool _processAll;

    protected abstract void CopyParametersTo(SvoProcess other);
    public abstract IEnumerator ApplyTo(UndoableVoxelsEditor target);

    public bool incrementUndoManagerOnDone = true;
    [Header("Process events")]
    public SvoEvent onProcessStart = new SvoEvent();
    public FloatEvent onProgress = new FloatEvent();
    public SvoEvent onProcessDone = new SvoEvent();

    public void Process() {
        if (target == null) { return; }
        StartCoroutine(ProcessCoroutine());
    }

    private IEnumerator ProcessCoroutine() {
        var svo = target.Svo;
        if (svo != null) {

            var undoManager = target.undoManager;

            bool autoSaveOnMouseup = false;
            if (Application.isPlaying) {

                // record target state before applying the process
                target.RegisterForUndo();

                if (incrementUndoManagerOnDone && undoManager != null) {
                    autoSaveOnMouseup = undoManager.autoSaveOnMouseUp;
                    // The saved value is restored after the run under the same
                    // incrementUndoManagerOnDone and play-mode conditions, so auto-save stays off
                    // only while the process runs.
                    undoManager.autoSaveOnMouseUp = false;
                }
            }

            onProcessStart.Invoke(svo);
            yield return StartCoroutine(ApplyTo(target));
            onProcessDone.Invoke(svo);

            // if incrementing
            if (incrementUndoManagerOnDone && Application.isPlaying) {

                // increment UndoManager next index
                target.IncrementUndoManager();

                // update UndoManager
                if (undoManager != null) {
                    undoManager.autoSaveOnMouseUp = autoSaveOnMouseup;
                }
            }
        }
    }

    private void ProcessAll() {
        // Every loaded object of the same concrete type receives this instance's parameters and
        // then runs, this instance included.
        var objects = FindObjectsOfType(GetType());
        foreach(UnityEngine.Object obj in objects) {
            var process = (SvoProcess)obj;
            if (process != this) {
                CopyParametersTo(process);
            }
            process.Process();
        }
    }

    public new Coroutine StartCoroutine(IEnumerator coroutine) {
        if (!isActiveAndEnabled || !Application.isPlaying) {
            // Draining with MoveNext runs the whole coroutine in one call. A nested StartCoroutine
            // inside it goes through this same method, drains its inner coroutine as well and
            // returns null, which the outer loop simply steps past.
            while (coroutine.MoveNext()) { }
            return null;
        }

        return base.StartCoroutine(coroutine);
    }

    protected static void FillVoxels(UndoableVoxelsEditor target, System.Collections.Generic.IEnumerable<vec3i> voxels, bool displayDebug, Color debugColor, float debugDuration, bool debugDepthTest) {
        SetVoxels(target, voxels, true, displayDebug, debugColor, debugDuration, debugDepthTest);
    }

    protected static void EmptyVoxels(UndoableVoxelsEditor target, System.Collections.Generic.IEnumerable<vec3i> voxels, bool displayDebug, Color debugColor, float debugDuration, bool debugDepthTest) {
        SetVoxels(target, voxels, false, displayDebug, debugColor, debugDuration, debugDepthTest);
    }

    protected static void SetVoxels(UndoableVoxelsEditor target, System.Collections.Generic.IEnumerable<vec3i> voxels, bool solid, bool displayDebug, Color debugColor, float debugDuration, bool debugDepthTest) {
        target.SetAll(voxels, solid);
    }
}
