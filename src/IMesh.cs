/*
 * Abstracts a mesh as readable and writable geometry arrays, with a name, bounds, vertex count,
 * normal recalculation and conversion to a Unity Mesh.
 */
using UnityEngine;

public interface IMesh
{
	Mesh AsMesh();
	void RecalculateNormals();

	string Name { get; }
	Bounds Bounds { get; }
	int VertexCount { get; }

	Vector3[] Vertices { get; set; }
	int[] Triangles { get; set; }
	Vector3[] Normals { get; set; }
	Color32[] Colors { get; set; }
	Vector2[] Uv { get; set; }
	Vector2[] Uv2 { get; set; }
	Vector2[] Uv3 { get; set; }
	Vector2[] Uv4 { get; set; }
}
