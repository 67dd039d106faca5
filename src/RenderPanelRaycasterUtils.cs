/*
 * Extension methods that give the camera and ray for a pointer, treating render panels specially.
 * For a RenderPanelRaycaster module they use its panel's render camera; for a GraphicRaycaster
 * whose hit object carries a RenderPanel they use that panel; otherwise they use the module's
 * eventCamera. This way rays for objects inside a panel are built in the panel camera's space, not
 * the screen camera's.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class RenderPanelRaycasterUtils
{
	public static Camera RaycastCamera (this BaseRaycaster raycaster)
	{
		if (raycaster is RenderPanelRaycaster)
		{
			return ((RenderPanelRaycaster)raycaster).RenderCamera;
		}
		return raycaster.eventCamera;
	}

	public static Ray ScreenPointToRay (this BaseRaycaster raycaster, Vector2 screenPoint)
	{
		if (raycaster is RenderPanelRaycaster)
		{
			Ray result;
			((RenderPanelRaycaster)raycaster).Panel.ScreenPointToRay (screenPoint, out result);
			return result;
		}
		return raycaster.eventCamera.ScreenPointToRay (screenPoint);
	}

	public static Ray Ray (this PointerEventData eventData)
	{
		// Returns a default Ray when no camera can be found; TryGetRay reports that case as false.
		return eventData.ScreenPointToRay (eventData.position);
	}

	public static bool TryGetRay (this PointerEventData eventData, out Ray ray)
	{
		return eventData.ScreenPointToRay (eventData.position, out ray);
	}

	public static Camera RaycastCamera (this PointerEventData eventData)
	{
		BaseRaycaster raycaster = eventData.pointerCurrentRaycast.module;

		if (raycaster is RenderPanelRaycaster)
		{
			return ((RenderPanelRaycaster)raycaster).RenderCamera;
		}
		if (raycaster is GraphicRaycaster)
		{
			// The UI object hit is itself a RenderPanel, so the pointer is over that panel's
			// picture.
			RenderPanel panel = eventData.pointerCurrentRaycast.gameObject.GetComponent<RenderPanel> ();
			if (panel != null)
			{
				return panel.RenderCamera;
			}
		}
		return raycaster != null ? raycaster.eventCamera : null;
	}

	public static Ray ScreenPointToRay (this PointerEventData eventData, Vector2 screenPosition)
	{
		Ray result;
		ScreenPointToRay (eventData, screenPosition, out result);
		return result;
	}

	public static bool ScreenPointToRay (this PointerEventData eventData, Vector2 screenPosition, out Ray ray)
	{
		BaseRaycaster raycaster = eventData.pointerCurrentRaycast.module;

		if (raycaster is RenderPanelRaycaster)
		{
			((RenderPanelRaycaster)raycaster).Panel.ScreenPointToRay (screenPosition, out ray);
			return true;
		}
		if (raycaster is GraphicRaycaster)
		{
			RenderPanel panel = eventData.pointerCurrentRaycast.gameObject.GetComponent<RenderPanel> ();
			if (panel != null)
			{
				panel.ScreenPointToRay (screenPosition, out ray);
				return true;
			}
		}
		// Fallback when nothing was hit or the hit carries no RenderPanel: the module's event
		// camera, which can be null.
		Camera camera = raycaster != null ? raycaster.eventCamera : null;
		if (camera != null)
		{
			ray = camera.ScreenPointToRay (screenPosition);
			return true;
		}
		ray = new Ray ();
		return false;
	}
}
