/*
 * Rotates and optionally flips the texture coordinates of a UI graphic's mesh so a webcam image
 * follows the angle and vertical mirroring reported by the assigned WebCamTexture. Both ModifyMesh
 * overloads lead into ModifyVertices, which rewrites uv0 and uv1 of each vertex.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Pulp
{

	public class ApplyWebCamTextureRotation : BaseMeshEffect
	{
		[SerializeField]
		private WebCamTexture texture = null;

		public WebCamTexture Texture
		{
			get { return texture; }
			set { texture = value; }
		}

		public override void ModifyMesh(Mesh mesh)
		{
			using (var vh = new VertexHelper(mesh))
			{
				ModifyMesh(vh);
				vh.FillMesh(mesh);
			}
		}

		public override void ModifyMesh(VertexHelper vh)
		{
			var vertexList = new List<UIVertex>();
			vh.GetUIVertexStream(vertexList);
			ModifyVertices(vertexList);
			// The stream is a flat triangle list of three vertices per triangle, so clearing and
			// re-adding it as a triangle stream rebuilds the same geometry with the new
			// coordinates.
			vh.Clear();
			vh.AddUIVertexTriangleStream(vertexList);
		}

		public void ModifyVertices(List<UIVertex> vertexList)
		{
			if (texture == null) return;

			bool mirrored = texture.videoVerticallyMirrored;
			float rot = texture.videoRotationAngle * Mathf.Deg2Rad;
			float cos = Mathf.Cos(rot);
			float sin = Mathf.Sin(rot);
			for (int i = vertexList.Count - 1; i >= 0; --i)
			{
				var v = vertexList[i];
				v.uv0 = TransformUV(v.uv0, cos, sin, mirrored);
				v.uv1 = TransformUV(v.uv1, cos, sin, mirrored);
				vertexList[i] = v;
			}
		}

		private Vector2 TransformUV(Vector2 uv, float cos, float sin, bool videoVerticallyMirrored)
		{
			// rotate coordinates at the texture middle
			uv = RotateUV(uv, cos, sin);

			if (videoVerticallyMirrored)
			{
				uv.y = 1 - uv.y;
			}

			return uv;
		}

		private Vector2 RotateUV(Vector2 uv, float cos, float sin)
		{
			// Example at 90 degrees (cos 0, sin 1): uv (1, 0.5) centres to (0.5, 0), rotates to
			// (0, 0.5) and returns as (0.5, 1).
			uv -= new Vector2(0.5f, 0.5f);
			uv = new Vector2(cos * uv.x - sin * uv.y, sin * uv.x + cos * uv.y);
			uv += new Vector2(0.5f, 0.5f);
			return uv;
		}
	}
}
