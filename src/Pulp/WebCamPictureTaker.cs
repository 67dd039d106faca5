/*
 * Captures the current frame of the source controller's WebCamTexture as a Sprite, turned by the
 * quarter turn nearest the texture's reported rotation, and delivers it through onTakePicture.
 * Each call creates a new Texture2D and Sprite.
 */
using UnityEngine;

namespace Pulp
{

	public class WebCamPictureTaker : MonoBehaviour
	{
		#region Exposed fields

		// Events

		[Header("Events")]
		public SpriteEvent onTakePicture = new SpriteEvent();


		// Parameters

		[Header("Parameters")]
		[SerializeField]
		private WebCamController source;

		[SerializeField]
		private TextureFormat textureFormat = TextureFormat.RGBA32;

		[SerializeField]
		private bool mipmap = true;

		[SerializeField]
		private bool readWrite = true;

		[SerializeField]
		private Vector2 pivot = new Vector2(0.5f, 0.5f);

		[SerializeField]
		private float pixelsPerUnit = 100;

		#endregion


		public void TakePicture()
		{
			if (this == null || source == null)
				return;

			var camTex = source.Texture;
			if (camTex == null)
				return;

			Color32[] inputColors = camTex.GetPixels32();
			// Snaps the angle to the nearest quarter turn, 0..3; for example, -90 becomes 270,
			// (270+45)/90 is 3, and 315 or more wraps to 0.
			int rotation = camTex.videoRotationAngle;
			if (rotation < 0)
			{
				rotation += 360;
			}
			rotation = (rotation + 45) / 90 % 4;

			int width = camTex.width;
			int height = camTex.height;

			int texWidth = width;
			int texHeight = height;
			var outputColors = inputColors;

			if (rotation != 0)
			{
				System.Func<vec2i, vec2i> indRot = null;
				// Each case maps an output pixel (u, v) to its source pixel, and quarter turns
				// swap the output dimensions. Example for case 1 with a 4x2 source: the output is
				// 2x4 and output (0, 0) reads source (3, 0).
				int wm1 = width - 1;
				int hm1 = height - 1;
				switch (rotation)
				{
					case 1:
						texWidth = height; texHeight = width;
						indRot = (v) => new vec2i(wm1 - v.y, v.x);
						break;
					case 2:
						indRot = (v) => new vec2i(wm1 - v.x, hm1 - v.y);
						break;
					case 3:
						texWidth = height; texHeight = width;
						indRot = (v) => new vec2i(v.y, hm1 - v.x);
						break;
				}


				outputColors = new Color32[texWidth * texHeight];
				for (int u = texWidth - 1; u >= 0; u--)
				{
					for (int v = texHeight - 1; v >= 0; v--)
					{
						vec2i ind = indRot(new vec2i(u, v));
						// Both arrays are row-major: x plus y times the row width of that image.
						outputColors[u + v * texWidth] = inputColors[ind.x + ind.y * width];
					}
				}
			}

			var tex = new Texture2D(texWidth, texHeight, textureFormat, mipmap);
			tex.SetPixels32(outputColors);
			// The second argument makes the texture no longer CPU-readable when readWrite is
			// false.
			tex.Apply(mipmap, !readWrite);

			Sprite sprite = Sprite.Create(tex, new Rect(0, 0, texWidth, texHeight), pivot, pixelsPerUnit);
			onTakePicture.Invoke(sprite);
		}

	}
}
