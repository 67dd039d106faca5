/*
 * Reports a webcam texture's aspect ratio as seen after its rotation, or 1 when there is no
 * texture.
 */
using UnityEngine;

namespace Pulp
{
	public class WebCamTextureAspectRatioTrigger : MonoBehaviour
	{
		public FloatEvent onInvoke = new FloatEvent();

		public void Invoke(WebCamTexture texture)
		{
			float aspectRatio = 1;

			if (texture != null)
			{
				float width = texture.width;
				float height = texture.height;
				int rotation = texture.videoRotationAngle;
				if (rotation < 0)
				{
					rotation += 360;
				}
				rotation = (rotation + 45) / 90;
				// Odd quarter turns swap the sides, e.g. 90 gives (90+45)/90 = 1, so height over
				// width.
				if (rotation % 2 == 0)
				{
					aspectRatio = width / height;
				}
				else
				{
					aspectRatio = height / width;
				}
			}


			onInvoke.Invoke(aspectRatio);
		}
	}
}
