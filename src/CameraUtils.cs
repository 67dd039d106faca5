/*
 * Renders a camera once and returns the frame as a new Texture2D. If the camera has no target
 * texture, a temporary render texture is attached for the capture and removed and destroyed
 * afterwards. The caller owns the returned texture.
 */
using UnityEngine;
using System;

public static class CameraUtils
{
	public static Texture2D Capture( this Camera cam )
	{
		bool hasTargetTexture = false;
		
		RenderTexture target = cam.targetTexture;
		
		if( target == null )
		{
			// The temporary target matches the camera's pixel size and has a 24-bit depth buffer
			// so depth testing works during the render.
			target = new RenderTexture( cam.pixelWidth, cam.pixelHeight, 24, RenderTextureFormat.ARGB32, RenderTextureReadWrite.Default );
			cam.targetTexture = target;
			hasTargetTexture = true;
		}

		// The active render texture is saved and restored, because ReadPixels reads from whichever
		// texture is active.
		RenderTexture old = RenderTexture.active;
		
		RenderTexture.active = target;
		cam.Render();

		Texture2D tex = new Texture2D(target.width, target.height, TextureFormat.ARGB32, false);
		tex.ReadPixels( new Rect(0, 0, target.width, target.height), 0, 0 );
		tex.Apply();

		RenderTexture.active = old;
		
		if( hasTargetTexture )
		{
			// Only a temporary texture is detached and destroyed; a target the camera already had
			// is left in place.
			cam.targetTexture = null;
			UnityEngine.Object.Destroy(target);
		}
		
		return tex;
	}
}
