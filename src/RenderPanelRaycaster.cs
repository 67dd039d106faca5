/*
 * Lets the EventSystem hit 3D colliders seen through a RenderPanel: Raycast turns the pointer
 * position into a ray from the panel's render camera and appends the physics hits as raycast
 * results. On enable and when reparented it finds the parent Canvas and that canvas's
 * GraphicRaycaster, whose event camera and priorities it then reports, so its results sort among
 * that canvas's UI results. Hits are limited to layers in both the render camera's culling mask
 * and eventMask.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using UnityEngine.UI;

[RequireComponent (typeof (RenderPanel))]
[RequireComponent (typeof (Graphic))]
public class RenderPanelRaycaster : BaseRaycaster
{
	protected RenderPanel panel;
	protected Canvas canvas;
	protected GraphicRaycaster graphicRaycaster;

	Transform cachedTransform;
	Graphic graphic;

	public RenderPanel Panel
	{
		get
		{
			if (panel == null)
			{
				panel = GetComponent<RenderPanel> ();
			}

			return panel;
		}
	}

	public Camera RenderCamera
	{
		get
		{
			return Panel.RenderCamera;
		}
	}

	public override Camera eventCamera
	{
		get
		{
			return graphicRaycaster != null ? graphicRaycaster.eventCamera : panel.RenderCamera;
		}
	}

	public override int renderOrderPriority
	{
		get
		{
			return graphicRaycaster != null ? graphicRaycaster.renderOrderPriority : base.renderOrderPriority;
		}
	}

	public override int sortOrderPriority
	{
		get
		{
			return graphicRaycaster != null ? graphicRaycaster.sortOrderPriority : base.sortOrderPriority;
		}
	}

	protected const int kNoEventMaskSet = -1;
	/// <summary>
	/// -1 has every bit set, so by default only the camera's culling mask limits hits.
	/// </summary>
	public LayerMask eventMask = kNoEventMaskSet;

	public int finalEventMask
	{
		get
		{
			Camera camera = RenderCamera;
			return (camera != null) ? camera.cullingMask & eventMask : kNoEventMaskSet;
		}
	}

	protected override void Awake ()
	{
		base.Awake ();
		cachedTransform = transform;

		if (panel == null)
		{
			panel = GetComponent<RenderPanel> ();
			graphic = GetComponent<Graphic> ();
		}
	}

	protected override void OnEnable ()
	{
		base.OnEnable ();
		LookForGraphicRaycaster ();
	}

	private void OnTransformParentChanged ()
	{
		LookForGraphicRaycaster ();
	}

	private void LookForGraphicRaycaster ()
	{
		canvas = GetComponentInParent<Canvas> ();
		if (canvas != null)
		{
			graphicRaycaster = canvas.GetComponent<GraphicRaycaster> ();
		}
	}

	public override void Raycast (PointerEventData eventData, List<RaycastResult> resultAppendList)
	{
		Camera camera = RenderCamera;

		if (canvas == null || camera == null)
			return;

		Ray ray;

		if (!panel.ScreenPointToRay (eventData.position, out ray))
			return;

		// The ray starts on the camera's near plane, so the far-minus-near span reaches the far
		// plane.
		float distanceToClipPlane = camera.farClipPlane - camera.nearClipPlane;

		RaycastHit[] hits = Physics.RaycastAll (ray, distanceToClipPlane, finalEventMask);

		// Sorted nearest first because Physics.RaycastAll returns hits in no set order; each
		// result's index follows this order.
		if (hits.Length > 1)
		{
			System.Array.Sort (hits, delegate(RaycastHit r1, RaycastHit r2) {
				return r1.distance.CompareTo (r2.distance);
			});
		}

		if (hits.Length != 0)
		{
			int hitCount = hits.Length;
			float distanceOffset = 0;

			// With a non-overlay canvas seen by an event camera, every hit is reported at that
			// camera's distance to the panel plane, so 3D hits compete with UI at the panel's
			// depth instead of by scene distance.
			if (graphicRaycaster != null && graphicRaycaster.eventCamera != null && canvas.renderMode != RenderMode.ScreenSpaceOverlay)
			{
				ray = graphicRaycaster.eventCamera.ScreenPointToRay (eventData.position);
				// Ray–plane intersection along the event ray, with the plane through the panel's
				// position facing forward. Example: panel 10 units straight ahead and a ray along
				// forward give 10 / 1 = 10.
				distanceOffset = Vector3.Dot (cachedTransform.forward, cachedTransform.position - ray.origin) / Vector3.Dot (cachedTransform.forward, ray.direction);
				
				if (distanceOffset < 0)
					//this means that the panel is behind the camera! shouldn't ever happen because the graphic raycaster should've already reported an object in the panel... 
					//but we have to ensure cohesion in the result
					return;
			}

			for (int i = 0; i < hitCount; i++)
			{
				// With a GraphicRaycaster present but no event camera or an overlay canvas,
				// distanceOffset stays 0, so every hit reports distance 0; without one, each hit
				// keeps its physics distance.
				RaycastResult result = new RaycastResult
				{
					gameObject = hits [i].collider.gameObject,
					module = this,
					distance = graphicRaycaster != null ? distanceOffset : hits [i].distance,
					index = i,
					depth = graphic.depth,
					sortingLayer = canvas.sortingLayerID,
					sortingOrder = canvas.sortingOrder,
					worldPosition = hits [i].point,
					worldNormal = hits [i].normal
				};
				resultAppendList.Add (result);
			}
		}
	}
}
