/*
 * Wraps one triangle of a MeshData by its face number, reading its three corner positions from the
 * mesh's current vertex and triangle arrays, so positions follow later vertex changes. Its bounds
 * come from those three points.
 */
using UnityEngine;


public class FaceData : IBoundsCollidable {
	public MeshData meshData;
	public int index;

	public FaceData(MeshData _meshData, int _index) {
		meshData = _meshData;
		index = _index;
	}

	public override int GetHashCode () {
		return index;
	}

	public FaceData GetNeighbour(EdgeData edge) {
		int firstFaceIndex = edge.FaceIndex1;
		// Picks whichever of the edge's two faces is not this one; for a border edge FaceIndex2 is
		// -1.
		int neighbourIndex = (index == firstFaceIndex) ? edge.FaceIndex2 : firstFaceIndex;
		return meshData.faces [neighbourIndex];
	}

	public void GetVertexPositions(out Vector3 v0, out Vector3 v1, out Vector3 v2) {
		Vector3[] verticesArray = meshData.Vertices;
		int[] triangles = meshData.Triangles;

		int bufferIndex = 3*index;

		v0 = verticesArray [triangles [bufferIndex]];
		v1 = verticesArray [triangles [bufferIndex + 1]];
		v2 = verticesArray [triangles [bufferIndex + 2]];
	}

	public Bounds GetBounds() {
		Vector3 v0, v1, v2;
		GetVertexPositions (out v0, out v1, out v2);
		Bounds bounds = new Bounds (v0, Vector3.zero);
		bounds.Encapsulate (v1);
		bounds.Encapsulate (v2);
		return bounds;
	}
	public bool CollidesBounds(Bounds bounds) {
		return bounds.Intersects (GetBounds ());
	}
}
