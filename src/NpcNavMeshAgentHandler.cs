/*
 * Stops and resumes the Npc's NavMeshAgent in step with the Npc's pause events, staying subscribed
 * only while this component is enabled.
 */
using UnityEngine;
using UnityEngine.AI;

[RequireComponent(typeof(Npc))]
[RequireComponent(typeof(NavMeshAgent))]
public class NpcNavMeshAgentHandler : MonoBehaviour
{
	Npc listener;

	void OnEnable()
	{
		listener = GetComponent<Npc>();

		listener.onPause.AddListener( this.PauseAgent );
		listener.onResume.AddListener( this.ResumeAgent );
	}

	void OnDisable()
	{
		listener.onPause.RemoveListener( PauseAgent );
		listener.onResume.RemoveListener( ResumeAgent );
	}

	/// <summary>
	/// Stop and Resume keep the agent's current path, so movement continues where it left off.
	/// </summary>
	void PauseAgent()
	{
		NavMeshAgent agent = GetComponent<NavMeshAgent>();
		agent.Stop();
	}

	void ResumeAgent()
	{
		NavMeshAgent agent = GetComponent<NavMeshAgent>();
		agent.Resume();
	}
}
