using UnityEngine;

/// <summary>
/// Spawns a random non-null prefab at this transform.
/// </summary>
public class NpcSpawner : MonoBehaviour
{
	#region Fields

	public Npc[] npcPrefab;

	public NpcEvent onNpcSpawned = new NpcEvent();

	#endregion

	#region Methods

	public void SpawnNpc()
	{
		if ( npcPrefab != null && System.Array.Exists( npcPrefab , p => p != null ) )
		{
			Transform t = transform;

			Npc npc = null;

			int i;

			// Retries on null slots; at least one slot holds a prefab.
			do
			{
				i = Random.Range( 0 , npcPrefab.Length );
				if ( npcPrefab[i] != null )
				{
					npc = Instantiate( npcPrefab[i] , t.position , t.rotation );
				}
			}
			while ( npcPrefab[i] == null );
			// Try again until we actually spawned one
			onNpcSpawned.Invoke( npc );
		}
	}


	#endregion
}
