using UnityEngine;

/**
 * Smoothing process (Laplace) on normals.
 * Note this process may reset mesh normals (useless to set them prior to run this process,
 * and if you do, you may decide to disable recalculating process in order to save a little
 * of your CPU time).
 */
public class SmoothNormalsMeshProcess : MeshProcess {
	
	public int iterations = 0;
	[Range(0, 1)]
	public float factor = 0.75f;
	public bool recalculateNormalsBefore = false;
	
	public override void Process(IMesh mesh) {

		if (iterations <= 0) {
			return;
		}

		int vcount = mesh.VertexCount;
		Vector3[] vertexSumBuffer = new Vector3[vcount];
		float[] countBuffer = new float[vcount];
		EdgeMap edgeMap = new EdgeMap(mesh.Triangles);

		Vector3[] normals = mesh.Normals;
		// Normals are rebuilt when asked to or when missing or not one per vertex, which the
		// buffers need.
		if (recalculateNormalsBefore || normals == null || normals.Length != vcount) {
			mesh.RecalculateNormals();
			// Read back after recalculating, since the mesh may now hold another array.
			normals = mesh.Normals; // sets could invert normals array reference
		}

		int[] triangles = mesh.Triangles;

		for (int i = iterations; i > 0; --i) {		
			SmoothNormals(normals, triangles, factor, vertexSumBuffer, countBuffer, edgeMap);
		}

		mesh.Normals = normals;
	}

	private void SmoothNormals(Vector3[] normals, int[] triangles, float factor, Vector3[] sumBuffer, float[] countBuffer, EdgeMap edgeMap) {

		// First center positions on untouched neighbours
		for (int i = normals.Length - 1; i >= 0; --i) {
			sumBuffer[i] = normals[i];
			countBuffer[i] = 1;
		}
		
		// Process every triangle
		int trianglesCount = triangles.Length / 3;
		for (int t = 0; t < trianglesCount; ++t) {
			int i = 3 * t;
			
			int indexI = triangles[i];
			int indexJ = triangles[i + 1];
			int indexK = triangles[i + 2];
			
			Vector3 vi = normals[indexI];
			Vector3 vj = normals[indexJ];
			Vector3 vk = normals[indexK];
			
			// Prevent smoothing the triangle's borders
			EdgeData edgeDataIJ = edgeMap[new EdgeId(indexJ, indexK)];
			EdgeData edgeDataJK = edgeMap[new EdgeId(indexK, indexI)];
			EdgeData edgeDataKI = edgeMap[new EdgeId(indexI, indexJ)];

			bool edgeIJBorder = edgeDataIJ.IsBorder;
			bool edgeJKBorder = edgeDataJK.IsBorder;
			bool edgeKIBorder = edgeDataKI.IsBorder;
			int borders =
				(edgeIJBorder ? 1 : 0) +
					(edgeJKBorder ? 1 : 0) +
					(edgeKIBorder ? 1 : 0);
			
			if (borders == 0) {
				
				// 1. Add opposite triangle middle value for each vertex
				
				Vector3 triangleSum = vi + vj + vk;
				
				sumBuffer[indexI] += triangleSum;
				countBuffer[indexI] += 3;
				
				sumBuffer[indexJ] += triangleSum;
				countBuffer[indexJ] += 3;
				
				sumBuffer[indexK] += triangleSum;
				countBuffer[indexK] += 3;
				
				// 2. Add vertices contributions

				int indexAcross = triangles[edgeDataIJ.FaceIndex1 == t ? edgeDataIJ.ThirdVertexIndex2 : edgeDataIJ.ThirdVertexIndex1];
				sumBuffer[indexI] += normals[indexAcross];
				countBuffer[indexI] += 1;

				indexAcross = triangles[edgeDataJK.FaceIndex1 == t ? edgeDataJK.ThirdVertexIndex2 : edgeDataJK.ThirdVertexIndex1];
				sumBuffer[indexJ] += normals[indexAcross];
				countBuffer[indexJ] += 1;

				indexAcross = triangles[edgeDataKI.FaceIndex1 == t ? edgeDataKI.ThirdVertexIndex2 : edgeDataKI.ThirdVertexIndex1];
				sumBuffer[indexK] += normals[indexAcross];
				countBuffer[indexK] += 1;
				
			} else {

				// Mark border positions by setting their counts to -Infinity,
				// so that they are not considered while smoothing.
				if (edgeIJBorder) {
					countBuffer[indexJ] = float.NegativeInfinity;
					countBuffer[indexK] = float.NegativeInfinity;
				}
				if (edgeJKBorder) {
					countBuffer[indexI] = float.NegativeInfinity;
					countBuffer[indexK] = float.NegativeInfinity;
				}
				if (edgeKIBorder) {
					countBuffer[indexI] = float.NegativeInfinity;
					countBuffer[indexJ] = float.NegativeInfinity;
				}
			}
		}
		
		for (int i = normals.Length - 1; i >= 0; --i) {
			if (countBuffer[i] > 1) {
				Vector3 dPos = sumBuffer[i] / countBuffer[i] - normals[i];
				// Results are normalized here, so smoothed normals keep unit length.
				normals[i] += factor * dPos;
				normals[i].Normalize();
				
			}
		}
	}
}
