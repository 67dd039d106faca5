/*
 * Forwards every event of one AsyncTask to this component's own UnityEvents, so scene objects can
 * react to a task through inspector wiring. StartListening subscribes to the current target and
 * records it in registeredTarget, and StopListening unsubscribes from whatever was recorded.
 * OnEnable and OnDisable call these, and the Target setter resubscribes while the component is
 * active. Each public On method invokes the matching local event with the same argument.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class AsyncTaskListener : MonoBehaviour
{
	[Header("Target")]
	[SerializeField]
	AsyncTask target;
	
	/// <summary>
	/// Remembers which task actually holds the listeners, so they can be removed from it even after
	/// target has been changed to another task.
	/// </summary>
	AsyncTask registeredTarget;


	[Header("Events")]
	public AsyncTask.StatusEvent onStatusChange = new AsyncTask.StatusEvent();
	public UnityEvent onReady = new UnityEvent();
	public UnityEvent onStart = new UnityEvent();
	public UnityEvent onCancelled = new UnityEvent();
	public UnityEvent onError = new UnityEvent();
	public UnityEvent onSuccess = new UnityEvent();
	public AsyncTask.ProgressEvent onProgress = new AsyncTask.ProgressEvent();
    public StringEvent onCaptionChange = new StringEvent();

	
	public AsyncTask Target
	{
		get
		{
			return target;
		}
		
		// While the component is inactive, only the reference is stored; subscribing waits until
		// OnEnable calls StartListening.
		set
		{
			if(value == target)
				return;
			
			target = value;
			
			if(isActiveAndEnabled)
				StartListening();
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
		// Clears any earlier subscription first, so enabling again or switching targets never
		// leaves duplicate or stale handlers on a task.
		StopListening();
			
		if(target != null)
		{
            target.onStatusChange.AddListener(OnStatusChange);
            target.onReady.AddListener(OnReady);
            target.onStart.AddListener(OnStart);
            target.onCancelled.AddListener(OnCancelled);
            target.onError.AddListener(OnError);
            target.onSuccess.AddListener(OnSuccess);
            target.onProgress.AddListener(OnProgress);
            target.onCaptionChange.AddListener(OnCaptionChange);

            registeredTarget = target;
		}
	}


	void StopListening()
	{
		// A null here means nothing is subscribed, so repeated calls from OnDisable or
		// StartListening do nothing.
		if(registeredTarget != null)
		{
			registeredTarget.onStatusChange.RemoveListener(OnStatusChange);
			registeredTarget.onReady.RemoveListener(OnReady);
			registeredTarget.onStart.RemoveListener(OnStart);
			registeredTarget.onCancelled.RemoveListener(OnCancelled);
			registeredTarget.onError.RemoveListener(OnError);
			registeredTarget.onSuccess.RemoveListener(OnSuccess);
            registeredTarget.onProgress.RemoveListener(OnProgress);
            registeredTarget.onCaptionChange.RemoveListener(OnCaptionChange);

            registeredTarget = null;
        }
	}
	


	/// <summary>
	/// These public relays pass the task's argument through unchanged.
	/// </summary>
	public void OnStatusChange(AsyncTaskStatus status)
	{
		onStatusChange.Invoke(status);
	}


	public void OnReady()
	{
		onReady.Invoke();
	}


	public void OnStart()
	{
		onStart.Invoke();
	}
	
	
	public void OnCancelled()
	{
		onCancelled.Invoke();
	}


	public void OnError()
	{
		onError.Invoke();
	}


	public void OnSuccess()
	{
		onSuccess.Invoke();
	}


	public void OnProgress(float progress)
	{
		onProgress.Invoke(progress);
	}

    public void OnCaptionChange(string caption)
    {
        onCaptionChange.Invoke(caption);
    }

}
