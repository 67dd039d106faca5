/*
 * Computes a vertex's new position from the mesh, the vertex and two intermediate positions; Order
 * ranks the transformation.
 */
using UnityEngine;

public interface IVerticesTransformation
{
	int Order { get; }
	Vector3 GetTransformedPosition(MeshData mesh, VertexData vertex, Vector3 previousOrderResult, Vector3 currentOrderResult);
}
