/*
 * Tracks at most one Npc currently using this object and raises events when it is claimed and when
 * it is released.
 */
using UnityEngine;
using UnityEngine.Events;

public class NpcUsable : MonoBehaviour
{
	#region Fields :

	[SerializeField] private Npc currentUser;

	public NpcEvent onIsUsedBy = new NpcEvent();
	public NpcEvent onIsLeftBy = new NpcEvent();

	public bool IsUsed => ( currentUser != null );
	public bool IsUnused => ( currentUser == null );

	public Npc CurrentUser
	{
		get
		{
			return currentUser;
		}
	}
	#endregion

	#region Methods :

	public void SetUsedBy(GameObject target)
	{
		SetUsedBy( target.GetComponent<Npc>() );
	}

	public void SetUsedBy(Npc npc)
	{
		// A claim is ignored while another Npc holds the object; the holder must release it first.
		if ( ( npc != null ) && ( currentUser == null ) )
		{
			currentUser = npc;
			onIsUsedBy.Invoke( npc );
		}
	}

	public void StopBeingUsedBy(GameObject target)
	{
		// Only the current user can release the object; any other game object or Npc leaves it
		// claimed.
		if ( !ReferenceEquals( this.currentUser , null ) && this.currentUser.gameObject == target )
		{
			// The user is saved first, so listeners still get the Npc that left after the field is
			// cleared.
			Npc last = this.currentUser;
			this.currentUser = null;
			onIsLeftBy.Invoke( last );
		}
	}

	public void StopBeingUsedBy(Npc npc)
	{
		if ( !ReferenceEquals( this.currentUser , null ) && this.currentUser == npc )
		{
			this.currentUser = null;
			onIsLeftBy.Invoke( npc );
		}
	}

	#endregion methods
}

public class NpcUsableEvent : UnityEvent<NpcUsable> { }
