/*
 * Fires an animator trigger on the Npc and, when an AnimatorTrigger is present, waits until it
 * reports the matching end message.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.Events;

public class PlayAnimationNpcAction : NpcAction
{
	public string triggerName;
	public string endMessage;

	protected override IEnumerator InternalExecuteAction(Npc npc)
	{
		Animator animator = npc.GetComponentInChildren<Animator>();
		if ( animator == null )
		{
			yield break;
		}

		animator.SetTrigger( triggerName );

		// Without an AnimatorTrigger, the action ends right after setting the trigger.
		AnimatorTrigger trigger = npc.GetComponent<AnimatorTrigger>();
		if ( trigger == null )
		{
			yield break;
		}

		bool waiting = true;
		UnityAction<string> listener = message =>
		{
			if ( message == endMessage )
			{
				waiting = false;
			}
		};

		trigger.onInvoke.AddListener( listener );
		// Waits for as long as endMessage never arrives.
		while ( waiting )
		{
			yield return null;
		}
		trigger.onInvoke.RemoveListener( listener );
	}
}
