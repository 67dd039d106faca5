/*
 * One mesh vertex: its index, its starting position, and the triangle-buffer positions that refer
 * to it, which MeshData's constructor fills.
 */
using UnityEngine;

using System.Collections.Generic;

public class VertexData {
	public int id;

	public Vector3 initialPosition;
	public List<int> indices;

	public VertexData(int id, Vector3 initialPosition) {
		this.id = id;
		this.initialPosition = initialPosition;
		this.indices = new List<int> (8);
	}
	
	public void AddIndex(int _index) {
		indices.Add (_index);
	}

	public EdgeId GetEdgeId(VertexData other) {
		return new EdgeId (id, other.id);
	}
}
