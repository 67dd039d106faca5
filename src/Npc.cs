/*
 * Holds one current NpcAction per Npc and runs it as a coroutine on this component. The action
 * starts when the component is enabled and stops when it is disabled. The pause flag is polled by
 * running actions and also passed on through onPause and onResume, for example to the nav agent
 * handler.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Events;

public class Npc : MonoBehaviour
{
	/// <summary>
	/// Actions add and remove themselves here as they start and finish, so nested child actions
	/// show up together.
	/// </summary>
	[Header("Debug :")] public List<NpcAction> executingActions = new List<NpcAction>();

	[SerializeField] private NpcAction currentAction = null;
	[SerializeField] private bool paused = false;

	IEnumerator currentActionCoroutine = null;

	public NpcAction CurrentAction { get { return currentAction; } }

	#region Events :

	public NpcEvent onNpcSpawn = new NpcEvent();
	public NpcEvent onNpcDespawn = new NpcEvent();
	public UnityEvent onPause = new UnityEvent();
	public UnityEvent onResume = new UnityEvent();

	#endregion events

	public bool IsPaused
	{
		get
		{
			return paused;
		}
		set
		{
			// Events fire only on a real change, so setting the same value twice raises nothing.
			if ( value != paused )
			{
				paused = value;
				if ( paused )
				{
					onPause.Invoke();
				}
				else
				{
					onResume.Invoke();
				}
			}
		}
	}
	void OnValidate()
	{
		// Inspector edits during play send the current pause state again even when it is
		// unchanged, which keeps listeners in step.
		if ( Application.isPlaying && this.isActiveAndEnabled )
		{
			if ( paused )
			{
				onPause.Invoke();
			}
			else
			{
				onResume.Invoke();
			}
		}
	}

	public void SetCurrentAction(NpcAction value , bool restartIfSame)
	{
		// The same action without restart keeps its running coroutine. Otherwise the old coroutine
		// is stopped before the new one starts.
		if ( value == this.currentAction && !restartIfSame )
		{
			return;
		}
		StopCurrentAction();
		this.currentAction = value;
		StartCurrentAction();
	}

	private void OnEnable()
	{
		onNpcSpawn.Invoke( this );
		StartCurrentAction();
	}

	private void OnDisable()
	{
		StopCurrentAction();
		onNpcDespawn.Invoke( this );
	}

	void StartCurrentAction()
	{
		if ( currentAction != null )
		{
			StartCoroutine( currentActionCoroutine = currentAction.ExecuteAction( this ) );
		}
	}

	void StopCurrentAction()
	{
		if ( currentActionCoroutine != null )
		{
			// Only the outer coroutine is stopped. Child actions started through their own
			// StartCoroutine keep running.
			StopCoroutine( currentActionCoroutine );
			currentActionCoroutine = null;
		}
	}
}
