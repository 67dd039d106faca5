using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/**
 * Smoothing process (Laplace)
 */
public class SmoothingMeshProcess : MeshProcess {

	/// <summary>
	/// Zero or fewer iterations makes Process do nothing.
	/// </summary>
	public int iterations = 0;
	[Range(0, 1)]
	public float factor = 0.75f;
	[Range(0, 2)]
	public float postExtrusionFactor = 1;
	public bool recalculateNormals = false;

	public override void Process(IMesh mesh) {

		if (iterations <= 0) {
			return;
		}

		// Preallocate buffers that will be used by smoothing and extrusion
		int vcount = mesh.VertexCount;
		Vector3[] vertexSumBuffer = new Vector3[vcount];
		float[] countBuffer = new float[vcount];

		Vector3[] vertices = mesh.Vertices;
		int[] triangles = mesh.Triangles;

		// In some cases, there might be only partial smoothing enabled.
		// That means that some vertices will appear to have multiple indices.
		// We need to store shared vertices to avoid smoothing issues
		int[] edgeMirroredVertices = MeshTools.GetEdgeMirroredVertexIndices(triangles);

		// The wrappers write through to the vertices array, so assigning it back after smoothing
		// pushes the new positions to the mesh.
		IList<Vector3> verticesWrapper = new ArrayListWrapper<Vector3>(vertices);
		IList<int> trianglesWrapper = new ArrayListWrapper<int>(triangles);

		// Do the actual Laplace filtering: multiple iterations will just
		// spread the smoothing effect on a wider part but won't give
		// stronger smoothing results
		for (int i = iterations; i > 0; --i) {
			SmoothVertices(verticesWrapper, trianglesWrapper, factor, vertexSumBuffer, countBuffer, edgeMirroredVertices);
		}
		mesh.Vertices = vertices;

		// Extrude back after smoothing
		if (postExtrusionFactor > 0) {

			// Normals are taken from the smoothed shape, since the push-back runs along them.
			mesh.RecalculateNormals();

			Extrude(
				verticesWrapper,
				trianglesWrapper,
				new ArrayListWrapper<Vector3>(mesh.Normals),
				- postExtrusionFactor * factor * iterations,
				vertexSumBuffer,
				countBuffer,
				edgeMirroredVertices);

			mesh.Vertices = vertices;
		}

		if (recalculateNormals) {
			mesh.RecalculateNormals();
		}
	}

	/**
	 * Performs a smoothing pass on the given vertices, but with a result limited
	 * to the normal direction to the vertex.
	 */
	public static void Extrude(
		IList<Vector3> vertices,
		IList<int> triangles,
		IList<Vector3> normals,
		float factor,
		Vector3[] sumBuffer,
		float[] countBuffer,
		int[] edgeMirroredVertexIndices) {

		UpdateSumAndCountBuffers(
							 vertices,
							 triangles,
							 sumBuffer,
							 countBuffer,
							 edgeMirroredVertexIndices);

		// Process every vertex
		for (int i = vertices.Count - 1; i >= 0; --i) {
			// Counts above 1 mean at least one neighbour contributed; border marks of -Infinity
			// and lone vertices stay put.
			if (countBuffer[i] > 1) {
				Vector3 dPos = sumBuffer[i] / countBuffer[i] - vertices[i];
				Vector3 normal = normals[i];
				// Only the part of the move along the normal is kept, so vertices slide neither
				// along the surface nor sideways.
				vertices[i] += (factor * Vector3.Dot(dPos, normal)) * normal;
			}
		}
	}

	/**
	 * Performs a smoothing pass on the given vertices.
	 */
	public static void SmoothVertices(
		IList<Vector3> vertices,
	    IList<int> triangles,
		float factor,
		Vector3[] sumBuffer,
		float[] countBuffer,
		int[] edgeMirroredVertexIndices) {

		UpdateSumAndCountBuffers(
			vertices,
			triangles,
			sumBuffer,
			countBuffer,
			edgeMirroredVertexIndices);

		// Process every vertex
		for (int i = vertices.Count - 1; i >= 0; --i) {
			if (countBuffer[i] > 1) {
				// The average includes the vertex itself, so a factor of 1 moves it fully onto
				// that average.
				Vector3 dPos = sumBuffer[i] / countBuffer[i] - vertices[i];
				vertices[i] += factor * dPos;
			}
		}
	}

	/** Make these methods public to allow further uses by other objects. */
	public static void UpdateSumAndCountBuffers(
		Vector3[] vertices,
		int[] triangles,
		Vector3[] sumBuffer,
		float[] countBuffer,
		int[] edgeMirroredVertexIndices) {
		UpdateSumAndCountBuffers(
			new ArrayListWrapper<Vector3>(vertices),
			new ArrayListWrapper<int>(triangles),
			sumBuffer,
			countBuffer,
			edgeMirroredVertexIndices);
	}

	public static void UpdateSumAndCountBuffers(
		IList<Vector3> vertices,
		IList<int> triangles,
		Vector3[] sumBuffer, float[] countBuffer,
		int[] edgeMirroredVertexIndices) {

		// First center positions on untouched neighbours
		for (int i = vertices.Count - 1; i >= 0; --i) {
			sumBuffer[i] = vertices[i];
			// Each vertex starts with its own position and a weight of 1.
			countBuffer[i] = 1;
		}

		// Process every triangle
		int trianglesCount = triangles.Count / 3;
		for (int t = 0; t < trianglesCount; ++t) {
			int i = 3 * t;
			int j = i + 1;
			int k = i + 2;

			int indexI = triangles[i];
			int indexJ = triangles[j];
			int indexK = triangles[k];

			Vector3 vi = vertices[indexI];
			Vector3 vj = vertices[indexJ];
			Vector3 vk = vertices[indexK];

			// Prevent smoothing the triangle's borders
			int mirroredI = edgeMirroredVertexIndices[i];
			int mirroredJ = edgeMirroredVertexIndices[j];
			int mirroredK = edgeMirroredVertexIndices[k];

			// Check triangles borders, marking partial smoothing areas
			int borders = (mirroredI < 0 ? 1 : 0) + (mirroredJ < 0 ? 1 : 0) + (mirroredK < 0 ? 1 : 0);

			if (borders == 0) {
				// If there is no border, just add the laplace contributions
					
				// 1. Add opposite triangle middle value for each vertex

				Vector3 triangleSum = vi + vj + vk;

				sumBuffer[indexI] += triangleSum;
				countBuffer[indexI] += 3;

				sumBuffer[indexJ] += triangleSum;
				countBuffer[indexJ] += 3;

				sumBuffer[indexK] += triangleSum;
				countBuffer[indexK] += 3;
					
				// 2. Add vertices contributions

				// We take all available contributions.
				//
				// This filter does not take into account smoothed angle information,
				// as vertices may not share same vertex indices.

				sumBuffer[indexI] += vertices[mirroredI];
				countBuffer[indexI] += 1;

				sumBuffer[indexJ] += vertices[mirroredJ];
				countBuffer[indexJ] += 1;

				sumBuffer[indexK] += vertices[mirroredK];
				countBuffer[indexK] += 1;
                
			} else {
				// Mark border positions by setting their counts to -Infinity,
				// so that they are not considered while smoothing.
				if (mirroredI < 0) {
					countBuffer[indexJ] = float.NegativeInfinity;
					countBuffer[indexK] = float.NegativeInfinity;
				}
				if (mirroredJ < 0) {
					countBuffer[indexI] = float.NegativeInfinity;
					countBuffer[indexK] = float.NegativeInfinity;
				}
				if (mirroredK < 0) {
					countBuffer[indexI] = float.NegativeInfinity;
					countBuffer[indexJ] = float.NegativeInfinity;
				}
			}
		}
	}
}
