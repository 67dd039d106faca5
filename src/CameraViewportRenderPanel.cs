/*
 * Keeps the render camera's viewport rect matched to the screen rectangle the panel covers.
 * LateUpdate recomputes only when the RectTransform's position or rect has changed since the last
 * computation, and assigning RenderCamera resets both cached values so a newly set camera is
 * fitted on the next frame.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent (typeof (RectTransform))]
public class CameraViewportRenderPanel : RenderPanel
{
	private Vector3 lastPosition = Vector3.zero;
	/// <summary>
	/// The negative size never matches a real rect, so the first LateUpdate always computes.
	/// </summary>
	private Rect lastRect = new Rect (0, 0, -1, -1);

	public override Camera RenderCamera
	{
		get
		{
			return renderCamera;
		}
		set
		{
			base.RenderCamera = value;
			lastPosition = Vector3.zero;
			lastRect = new Rect (0, 0, -1, -1);
		}
	}

	protected virtual void LateUpdate ()
	{
		if (renderCamera != null)
		{
			Vector3 newPosition = rectTransform.position;
			Rect newRect = rectTransform.rect;

			if (newRect != lastRect || newPosition != lastPosition)
			{
				//compute viewport
				Vector3[] corners = new Vector3[4];
				rectTransform.GetWorldCorners (corners);

				Camera canvasCamera = CanvasCamera;

				// For an overlay canvas there is no camera and the world corners are already in
				// screen pixels.
				if (canvasCamera != null)
				{
					for (int i = 3; i >= 0; i--)
					{
						corners [i] = canvasCamera.WorldToScreenPoint (corners[i]);
					}
				}

				float xMin = corners [3].x;
				float xMax = xMin;
				float yMin = corners [3].y;
				float yMax = yMin;

				for (int i = 2; i >= 0; i--)
				{
					float newX = corners [i].x;
					float newY = corners [i].y;

					if (newX < xMin)
						xMin = newX;
					else if (newX > xMax)
						xMax = newX;

					if (newY < yMin)
						yMin = newY;
					else if (newY > yMax)
						yMax = newY;
				}

				// Bounding box of the four corners, divided by screen size to get viewport
				// fractions. Example: corners spanning x 100 to 500 on a 1000-pixel-wide screen
				// give x 0.1 and width 0.4.
				renderCamera.rect = new Rect (xMin / Screen.width, yMin / Screen.height, (xMax - xMin) / Screen.width, (yMax - yMin) / Screen.height);

				lastPosition = newPosition;
				lastRect = newRect;
			}
		}
	}
}
