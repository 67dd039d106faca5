using System;
using UnityEngine;
using UnityEngine.EventSystems;


// Rotates a transform around an axis relatively the mouve of the mouse
public class RotationAxis : MonoBehaviour, IBeginDragHandler,IDragHandler, IEndDragHandler 
{
	// Define the 'space' in wich the Axis is defined
	public enum Space
	{
		Local, // local of the GameObject
		Target, // local of 'target'
		Global, // world
	}

	public Transform target; // the transform that will be rotated
	public Space space; // the space to define the axis in
	public Vector3 inSpaceRotationCenter; // the coordinates of the rotation axis center
	public Vector3 inSpaceRotationAxis; // the coordinates of the axis direction
	public EventFilter filter;

	/// <summary>
	/// When the view ray lies within this many degrees of perpendicular to the axis, dragging
	/// becomes linear across the view instead of circular on the axis plane.
	/// </summary>
	[Range(0, 90)] public float perpendicularDragMinAngle = 50;
	
	BaseRaycaster raycaster;
	Vector3 hitPoint;
	Plane hitPlane;
	Vector3 rotationCenter;
	Vector3 rotationAxis;
	bool dragging = false;
	bool perpendicularDrag;
	Plane normalPlane;
	float perpendicularDragFactor;
	

	public void OnBeginDrag (PointerEventData eventData) 
	{
		// Reset first, so a rejected or failed begin disables OnDrag for the whole gesture.
		dragging = false;
		
		if (filter != null && !filter.AcceptEvent(eventData))
			return;
		
		if (target != null) 
		{

			// we need to know what the target space is, according to 'space' and if we need to use it
			// source space represents the source of the axis coordinates
			Transform sourceSpace = null;
			switch (space) 
			{
				case Space.Local: sourceSpace = transform; break;
				case Space.Target: sourceSpace = target; break;
			}
			
			raycaster = eventData.pointerCurrentRaycast.module;

			rotationCenter = sourceSpace != null ? sourceSpace.TransformPoint(inSpaceRotationCenter) : inSpaceRotationCenter;
			rotationAxis = sourceSpace != null ? TransformUtils.TransformDirectionRespectScale(sourceSpace, inSpaceRotationAxis) : inSpaceRotationAxis.normalized;

			
			// let's get our hit point on the plane
			Ray ray = RenderPanelRaycasterUtils.ScreenPointToRay(raycaster, eventData.position);

			// Abs folds rays pointing either way along the axis, so the angle is between 0 and 90.
			// rotationAxis has unit length in every space.
			float angle = Mathf.Acos(Mathf.Abs(Vector3.Dot(ray.direction, rotationAxis))) * Mathf.Rad2Deg;
			perpendicularDrag = angle > perpendicularDragMinAngle;
			
			if (perpendicularDrag) {
				// When viewed nearly edge-on, the axis plane gives unstable hits, so a plane
				// facing the camera is used instead.
				hitPlane = new Plane(ray.direction,rotationCenter);
			} else {
				hitPlane = new Plane(rotationAxis,rotationCenter);
			}

			
			float enter;
			if (!hitPlane.Raycast(ray, out enter))
				return;
			
			hitPoint = ray.GetPoint(enter);
			
			if (perpendicularDrag) {
				Vector3 normal = Vector3.Cross(ray.direction, rotationAxis);
				normalPlane = new Plane(normal, hitPoint);
				
				Vector3 projOnAxis = eventData.pointerCurrentRaycast.worldPosition - rotationCenter;
				projOnAxis = projOnAxis - Vector3.Dot(projOnAxis, rotationAxis)*rotationAxis;
				float k = projOnAxis.magnitude;
				if (k<Mathf.Epsilon)
					return;
				// Scales the drag so that a movement equal to the pointer's distance from the axis
				// turns the target 45 degrees. For example, at a radius of 2, one unit of drag
				// gives 22.5 degrees.
				perpendicularDragFactor = 45f/projOnAxis.magnitude;
			}
			
			dragging = true;
		}
	}

	public void OnEndDrag (PointerEventData eventData) {
		dragging = false;
	}
	
	public void OnDrag(PointerEventData eventData) 
	{		
		if (dragging) {
			if (target != null) 
			{
				Ray ray = RenderPanelRaycasterUtils.ScreenPointToRay(raycaster, eventData.position);
				float enter;
				if (!hitPlane.Raycast(ray, out enter))
					return;
				Vector3 currentHitPoint = ray.GetPoint(enter);

				Vector3 angleAxis = rotationAxis;
				float angleDegrees = 0;
				
				if (perpendicularDrag) {
					// Only movement across the axis, along the normal of normalPlane, turns the
					// object. The sign of that movement gives the direction.
					angleDegrees = Vector3.Dot(currentHitPoint-hitPoint,normalPlane.normal)*perpendicularDragFactor;
				} else {
					Vector3 sourceLine = hitPoint - rotationCenter;
					Vector3 destinationLine = currentHitPoint - rotationCenter;
					
					if (destinationLine.magnitude > Mathf.Epsilon) {
						// FromToRotation returns the shortest turn between the two lines.
						// ToAngleAxis gives an angle of 0 or more and can flip the axis.
						Quaternion.FromToRotation(sourceLine, destinationLine).ToAngleAxis(out angleDegrees,out angleAxis);
					}
				}

				if (Mathf.Abs(angleDegrees) > Mathf.Epsilon) {
					target.RotateAround(rotationCenter, angleAxis, angleDegrees);
					// The reference advances only when a turn was applied, so small motions
					// accumulate until they register.
					hitPoint = currentHitPoint;
				}

			}
		}
	}
}
