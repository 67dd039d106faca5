using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;


/// <summary>
/// Casts a ray against physics colliders and raises onHit with the hit point, or onDoesntHit when
/// nothing is hit.
/// </summary>
public class RaycastPointTrigger : MonoBehaviour
{
	public QueryTriggerInteraction triggersInteraction;
	public float maxDistance = Mathf.Infinity;
	/// <summary>
	/// A mask of -1 sets every bit, so all layers are tested.
	/// </summary>
	public LayerMask layers = -1;
	
	[Header("Hit events")]
	public Vector3Event onHit = new Vector3Event();
	
	[Header("No hit events")]
	public UnityEvent onDoesntHit = new UnityEvent();
	
	/// <summary>
	/// A pointer event that cannot be turned into a ray counts as a miss.
	/// </summary>
	public void Raycast(PointerEventData evt)
	{
		Ray ray;
		if(RenderPanelRaycasterUtils.TryGetRay(evt, out ray))
		{
			Raycast(ray);
		}
		else
		{
			onDoesntHit.Invoke();
		}
	}
	public void Raycast(Ray ray)
	{
		RaycastHit hitInfo;
		if(Physics.Raycast(ray, out hitInfo, maxDistance, layers, triggersInteraction))
		{
			onHit.Invoke(hitInfo.point);
		}
		else
		{
			onDoesntHit.Invoke();
		}
	}
}
