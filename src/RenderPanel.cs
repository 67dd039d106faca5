/*
 * Ties a RectTransform panel to a render camera whose picture it shows, converting screen points
 * into panel-local coordinates, 0–1 panel coordinates and rays from that camera. The parent canvas
 * is looked up on enable, and CanvasCamera picks the camera that projects the canvas itself. With
 * manageCameraActiveState set, the camera's GameObject is switched on and off with the panel, and
 * the RenderCamera setter moves that state to a newly assigned camera before raising
 * onRenderCameraChanged.
 */
using UnityEngine;
using UnityEngine.Events;

[ExecuteInEditMode]
public abstract class RenderPanel : MonoBehaviour
{
	[SerializeField]
	protected Camera renderCamera;
	public UnityEvent onRenderCameraChanged;

	protected RectTransform rectTransform;
	protected Canvas canvas;

	public bool manageCameraActiveState = true;
	
	public virtual Camera RenderCamera
	{
		get
		{
			return renderCamera;
		}
		set
		{
			if (value != renderCamera)
			{
				// Activation is moved only while playing; in edit mode the camera is just swapped.
				// The new camera takes isActiveAndEnabled, so a disabled panel leaves it off.
				if (manageCameraActiveState && Application.isPlaying)
				{
					if (renderCamera != null)
						renderCamera.gameObject.SetActive (false);

					renderCamera = value;

					if (value != null)
						renderCamera.gameObject.SetActive (isActiveAndEnabled);
				}
				else
				{
					renderCamera = value;
				}
				onRenderCameraChanged.Invoke ();
			}
		}
	}
	
	public Camera CanvasCamera
	{
		get
		{
			Camera canvasCamera = null;
			
			if (canvas != null && canvas.renderMode != RenderMode.ScreenSpaceOverlay)
			{
				// Overlay canvases need no camera (null); ScreenSpaceCamera uses the canvas's
				// worldCamera and WorldSpace falls back to Camera.main.
				canvasCamera = canvas.renderMode == RenderMode.ScreenSpaceCamera ? canvas.worldCamera : Camera.main;
			}
			
			return canvasCamera;
		}
	}
	
	private Camera lastCamera;
	
	protected virtual void OnValidate ()
	{
		// The inspector writes renderCamera directly, skipping the setter; restoring the previous
		// value from lastCamera and reassigning through RenderCamera makes the edit toggle
		// activation and raise onRenderCameraChanged.
		if (renderCamera != lastCamera)
		{
			Camera temp = renderCamera;
			renderCamera = lastCamera;
			RenderCamera = temp;
			lastCamera = temp;
		}

		if (manageCameraActiveState && renderCamera != null)
		{
			renderCamera.gameObject.SetActive (isActiveAndEnabled);
		}
	}
	
	protected virtual void Awake ()
	{
		rectTransform = (RectTransform)transform;
	}
	
	protected virtual void OnEnable ()
	{
		canvas = GetComponentInParent<Canvas> ();

		if (manageCameraActiveState && renderCamera != null)
		{
			renderCamera.gameObject.SetActive (true);
		}
	}

	protected virtual void OnDisable ()
	{
		if (manageCameraActiveState && renderCamera != null)
		{
			renderCamera.gameObject.SetActive (false);
		}
	}
	
	public Vector2 WorldToScreenPoint(Vector3 worldPoint)
	{
		if (renderCamera == null)
			return Vector3.zero;
		return renderCamera.WorldToScreenPoint (worldPoint);
	}
	
	public bool ScreenPointToLocalPointInRectangle(Vector2 screenPoint, out Vector2 result)
	{
		// Can be called before Awake has cached the RectTransform.
		if (rectTransform == null)
		{
			rectTransform = (RectTransform)transform;
		}
		
		return RectTransformUtility.ScreenPointToLocalPointInRectangle (rectTransform, screenPoint, CanvasCamera, out result);
	}
	
	public bool ScreenPointToNormalizedLocalPoint(Vector2 screenPoint, out Vector2 result)
	{
		Vector2 local;
		
		if (!ScreenPointToLocalPointInRectangle (screenPoint, out local))
		{
			result = Vector3.zero;
			return false;
		}
		
		Vector2 size = rectTransform.rect.size;
		Vector2 invSize = new Vector2 (1f/size.x, 1f/size.y);
		// local is measured from the pivot in rect units; dividing by size and adding the pivot
		// gives 0 at the left or bottom edge and 1 at the right or top. Example: width 200, pivot
		// x 0.5, local x 50 gives 50/200 + 0.5 = 0.75.
		result = Vector2.Scale (invSize, local) + rectTransform.pivot;
		
		return true;
	}
	
	/// <summary>
	/// The render camera's ray through the scene point shown under the screen point.
	/// </summary>
	public bool ScreenPointToRay(Vector2 screenPoint, out Ray ray)
	{
		Vector2 normalized;
		
		if (renderCamera == null || !ScreenPointToNormalizedLocalPoint (screenPoint, out normalized))
		{
			ray = new Ray ();
			return false;
		}
		
		// The panel shows the camera's whole viewport, so its 0–1 point is a viewport point.
		ray = renderCamera.ViewportPointToRay (normalized);
		return true;
	}
	
	public virtual bool ContainsScreenPoint(Vector2 screenPoint)
	{
		Vector2 normalized;
		
		if (!ScreenPointToNormalizedLocalPoint (screenPoint, out normalized))
			return false;
		
		// Inclusive bounds, so points exactly on an edge count as inside.
		return normalized.x >= 0 && normalized.x <= 1 && normalized.y >= 0 && normalized.y <= 1;
	}
}
