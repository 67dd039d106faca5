/*
 * Gives a MonoBehaviour a load/unload state machine run by a single coroutine. Load, Unload,
 * Reload and the CurrentInstruction setter record the wanted instruction and start Process unless
 * it is already running. Process keeps running whatever instruction is current until none is left,
 * so requests made mid-run are queued rather than run in parallel. ExecuteInstruction wraps a
 * subclass's Load or Unload coroutine with status changes and the start, progress, success and
 * error events. Disabling the component pauses the coroutine, and enabling it resumes the same
 * one.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

/// <summary> Base class for monobehaviours to add content-loading capacity. </summary>
public abstract class ContentLoader : MonoBehaviour
{
    //=========================================================================//
    //==== SUB-TYPES ==========================================================//

    /// <summary> Actions to execute. </summary>
    public enum Instruction
    {
        None,
        Load,
        Unload
    }

    /// <summary>
    /// Filled in by a subclass's Load or Unload. A new instance starts with success false and a
    /// null message, so an implementation that never sets success is reported as failed.
    /// </summary>
    public class ProcessResult
    {
        public bool success;
        public string errorMessage;
    }

    //=========================================================================//
    //==== VARS ===============================================================//

    LoadStatus status = LoadStatus.NotLoaded;

    /// <summary>
    /// The running Process coroutine, or null when none is running. Process resets it when it
    /// finishes, which lets StartProcess start a new one.
    /// </summary>
    IEnumerator process;
    Instruction currentInstruction = Instruction.None;

    //=========================================================================//
    //==== ABSTRACT ===========================================================//

    protected abstract IEnumerator Load(ProcessResult result);

    protected abstract IEnumerator Unload(ProcessResult result);

    //=========================================================================//
    //==== EVENTS =============================================================//

    //Load Process.
    [SerializeField, HideInInspector]
    public UnityEvent onStartLoading = new UnityEvent();
    [SerializeField, HideInInspector]
    public FloatEvent onLoadProgress = new FloatEvent();
    [SerializeField, HideInInspector]
    public UnityEvent onLoaded = new UnityEvent();
    [SerializeField, HideInInspector]
    public StringEvent onLoadError = new StringEvent();

    //Unload Process.
    [SerializeField, HideInInspector]
    public UnityEvent onStartUnloading = new UnityEvent();
    [SerializeField, HideInInspector]
    public FloatEvent onUnloadProgress = new FloatEvent();
    [SerializeField, HideInInspector]
    public UnityEvent onUnloaded = new UnityEvent();
    [SerializeField, HideInInspector]
    public StringEvent onUnloadError = new StringEvent();

    //=========================================================================//
    //==== GET / SET ==========================================================//

    public LoadStatus Status { get { return status; } }

    /// <summary> The instruction currently executed or an instruction to execute next. </summary>
    public Instruction CurrentInstruction
    {
        get { return currentInstruction; }
        set
        {
            currentInstruction = value;
            if (value != Instruction.None) StartProcess();
        }
    }

    //=========================================================================//
    //==== METHODS ============================================================//

    protected virtual void OnEnable()
    {
        //start process chain if needed
        if (process == null) process = Process();

        //enable the process
        StartCoroutine(process);
    }

    /// <summary>
    /// The enumerator is kept, so OnEnable resumes it where it stopped; Status stays as it was, for
    /// example Loading.
    /// </summary>
    protected virtual void OnDisable()
    {
        //stop process if any
        if (process != null) StopCoroutine(process);
    }

    /// <summary> Load assets. </summary>
    public void Load()
    {
        currentInstruction = Instruction.Load;

        StartProcess();
    }

    /// <summary> Unload assets. </summary>
    public void Unload()
    {
        currentInstruction = Instruction.Unload;

        StartProcess();
    }

    /// <summary> Reload assets. </summary>
    public void Reload()
    {
        // If Unload's work yields, the process is still running when Load overwrites the
        // instruction, and the loop loads once unloading finishes. If nothing is loaded, Unload
        // returns at once and Load starts a fresh process.
        Unload();
        Load();
    }

    void StartProcess()
    {
        // Does nothing while a process is running, since that loop reads currentInstruction again
        // after each step. It also does nothing while the component is inactive, and OnEnable
        // starts the process later.
        if (process == null && isActiveAndEnabled) StartCoroutine(process = Process());
    }

    //=========================================================================//
    //====PROCESS =============================================================//

    /// <summary> Process executing the pending instructions until none is left. </summary>
    IEnumerator Process()
    {
        while (currentInstruction != Instruction.None)
        {
            IEnumerator execution = null;

            //Execute load process
            if (currentInstruction == Instruction.Load)
                execution = ExecuteInstruction(Instruction.Load, Load, LoadStatus.Loading, LoadStatus.Loaded, LoadStatus.NotLoaded,
                    onStartLoading, onLoadProgress, onLoaded, onLoadError);

            //Execute unload process
            else if (currentInstruction == Instruction.Unload)
                execution = ExecuteInstruction(Instruction.Unload, Unload, LoadStatus.Unloading, LoadStatus.NotLoaded, LoadStatus.Loaded,
                    onStartUnloading, onUnloadProgress, onUnloaded, onUnloadError);

            else continue;

            while (execution.MoveNext()) yield return execution.Current;
        }

        process = null;
    }

    IEnumerator ExecuteInstruction(Instruction instruction, System.Func<ProcessResult, IEnumerator> method,
        LoadStatus executingStatus, LoadStatus successStatus, LoadStatus errorStatus,
        UnityEvent onStart, FloatEvent onProgress, UnityEvent onSuccess, StringEvent onError)
    {
        // Already in the target state, for example Load on a Loaded loader: the request is cleared
        // and no event fires.
        if (status == successStatus)
        {
            currentInstruction = Instruction.None;
            yield break;
        }

        //start load process
        status = executingStatus;

        //send event
        onStart.Invoke();
        onProgress.Invoke(0);

        ProcessResult result = new ProcessResult();

        IEnumerator execution = method(result);
        while (execution.MoveNext()) yield return execution.Current;

        // Cleared only if no other instruction arrived meanwhile. Unload requested during a load
        // leaves Unload current, and Process runs it next.
        if (currentInstruction == instruction) currentInstruction = Instruction.None;

        //send success/failure event    
        if (result.success)
        {
            // Status and the instruction are updated before events fire. Listeners see the final
            // state, and any new request they make is picked up by the running Process.
            status = successStatus;

            onProgress.Invoke(1);
            onSuccess.Invoke();
        }
        else
        {
            // A failed load leaves NotLoaded, and a failed unload leaves Loaded.
            status = errorStatus;

            onError.Invoke(result.errorMessage);
        }
    }
}
