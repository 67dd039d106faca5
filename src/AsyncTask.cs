/*
 * Base component for a task that runs over time and reports its state through Unity events.
 * Execute runs the subclass's DoExecute only while the status is Ready, so a subclass must call
 * OnReady before the task can start. The OnReady, OnStart, OnCancelled, OnError and OnSuccess
 * helpers set caption and progress before the status, so status listeners already see the new
 * caption and progress. Each property setter fires its event only when the stored value changes.
 */
using System;

using UnityEngine;

public abstract class AsyncTask : MonoBehaviour
{
	// EVENTS
	[Serializable]
	public class ProgressEvent : UnityEngine.Events.UnityEvent<float> {}
	[Serializable]
	public class StatusEvent : UnityEngine.Events.UnityEvent<AsyncTaskStatus> {}
	[Serializable]
	public class StringEvent : UnityEngine.Events.UnityEvent<string> {}

	// PRIVATE MEMBERS
	private AsyncTaskStatus status;
	private float progress;

	[Header("Global Status change event")]
	public StatusEvent onStatusChange = new StatusEvent();

	[Header("Specific Status change events")]
	public UnityEngine.Events.UnityEvent onReady = new UnityEngine.Events.UnityEvent();
	public UnityEngine.Events.UnityEvent onStart = new UnityEngine.Events.UnityEvent();
	public UnityEngine.Events.UnityEvent onCancelled = new UnityEngine.Events.UnityEvent();
	public UnityEngine.Events.UnityEvent onError = new UnityEngine.Events.UnityEvent();
	public UnityEngine.Events.UnityEvent onSuccess = new UnityEngine.Events.UnityEvent();

	[Header("Progress event")]
	public ProgressEvent onProgress = new ProgressEvent();

	[Header("Caption change event")]
	public StringEvent onCaptionChange = new StringEvent();

	// MEMBERS
	private string caption = string.Empty;

	// Override me !
	protected abstract void DoExecute();

	public virtual bool CanBeStarted()
	{
		return status == AsyncTaskStatus.Ready;
	}

	/// <summary>
	/// With the base CanBeStarted, calls made while Executing or after Success are ignored until
	/// the status is Ready again.
	/// </summary>
	public virtual void Execute()
	{
		if(CanBeStarted())
		{
			DoExecute();
		}
	}

	public AsyncTaskStatus Status
	{
		get { return status; }
		protected set
		{
			if(value != status)
			{
				status = value;
				onStatusChange.Invoke(status);
				// None has no specific event, so Reset fires only onStatusChange.
				switch(value)
				{
					case AsyncTaskStatus.Ready: onReady.Invoke();break;
					case AsyncTaskStatus.Executing: onStart.Invoke(); break;
					case AsyncTaskStatus.Cancelled: onCancelled.Invoke(); break;
					case AsyncTaskStatus.Error: onError.Invoke(); break;
					case AsyncTaskStatus.Success: onSuccess.Invoke(); break;
				}
			}
		}
	}
	public string Caption
	{
		get { return caption;}
		protected set
		{
			// Null is stored as empty, so listeners never receive null.
			if(value == null)
				value = string.Empty;

			if(value != caption)
			{
				caption = value;
				onCaptionChange.Invoke(caption);
			}
		}
	}
	public float Progress
	{
		get { return progress; }
		protected set
		{
			// Out-of-range values are clamped first, so 1.3 becomes 1, and setting 1.3 after 1
			// fires nothing.
			value = Mathf.Clamp01(value);
			
			if(value != progress)
			{
				progress = value;
				onProgress.Invoke(progress);
			}
		}
	}

	protected void Reset()
	{
		Status = AsyncTaskStatus.None;
		Progress = 0.0f;
		Caption = string.Empty;
	}

	protected void SetProgress(float progress, string caption)
	{
		Caption = caption;
		Progress = progress;
		// P0 formats 0.5 as 50 percent with no decimals.
		Logging.LogDebug(Logging.Default, "[" + name + "]" + caption + " : "
			+ progress.ToString("P0"), this);
	}

	protected void OnReady(string caption)
	{
		SetProgress(0f, caption);
		Status = AsyncTaskStatus.Ready;
	}
	protected void OnStart(string caption)
	{
		SetProgress(0f, caption);
		Status = AsyncTaskStatus.Executing;
	}
	protected void OnCancelled(string caption)
	{
		SetProgress(0f, caption);
		Status = AsyncTaskStatus.Cancelled;
	}
	protected void OnError(string caption)
	{
		SetProgress(0f, caption);
		Status = AsyncTaskStatus.Error;
	}
	protected void OnSuccess(string caption)
	{
		SetProgress(1f, caption);
		Status = AsyncTaskStatus.Success;
	}
}
