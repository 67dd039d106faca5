/*
 * Drags the target along one axis, this object's local direction taken into world space, by
 * projecting pointer movement onto that axis.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TranslationAxis : MonoBehaviour, IBeginDragHandler, IDragHandler
{
	public Transform target = null;
	public Vector3 localDirection;
	public EventFilter filter = null;

	private BaseRaycaster raycaster = null;
	private Vector3 hitPoint;
	private Plane hitPlane;
	private Vector3 worldDir;
	private Vector3 startPos;


	public void OnBeginDrag(PointerEventData eventData)
	{
		if (filter != null && !filter.AcceptEvent(eventData)) return;

		if (target != null)
		{
			raycaster = eventData.pointerCurrentRaycast.module;
			hitPoint = eventData.pointerCurrentRaycast.worldPosition;
			worldDir = TransformUtils.TransformDirectionRespectScale(transform, localDirection).normalized;
			// The plane contains the axis, and its normal is the part of the pointer ray direction
			// perpendicular to the axis.
			Vector3 normal = Vector3.Cross(Vector3.Cross(worldDir, RenderPanelRaycasterUtils.Ray(eventData).direction), worldDir).normalized;
			hitPlane = new Plane(normal, hitPoint);
			startPos = target.position;
		}
	}

	public void OnDrag(PointerEventData eventData)
	{
		if (filter != null && !filter.AcceptEvent(eventData)) return;

		if (target != null)
		{
			Ray ray = RenderPanelRaycasterUtils.ScreenPointToRay(raycaster, eventData.position);
			if (hitPlane.Raycast(ray, out float rayDist))
			{
				// Only movement along the axis counts: with axis (1,0,0) and a hit 2 right and 1
				// up, the target moves 2 along x from where the drag began.
				Vector3 axisDir = Vector3.Dot(worldDir, ray.GetPoint(rayDist) - hitPoint) * worldDir;
				target.position = startPos + axisDir;
			}
		}
	}
}
