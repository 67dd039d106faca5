/*
 * Exposes a Unity Mesh through IMesh, forwarding each array property and normal recalculation
 * straight to the mesh.
 */
using UnityEngine;

public class MeshAdapter : IMesh {
    public Mesh mesh;
	private bool dirtyBounds = true;

	/// <summary>
	/// Leaves mesh null, so it must be assigned before any other member is used.
	/// </summary>
	public MeshAdapter() : this(null) {}
    public MeshAdapter(Mesh mesh) {
        this.mesh = mesh;
    }

    public Mesh AsMesh() { return mesh; }


	public void RecalculateNormals() {
		mesh.RecalculateNormals ();
	}    


	public string Name { get { return mesh.name; } }
	public Bounds Bounds { get {
		// Bounds are recomputed only on first read or after Vertices is assigned through this
		// adapter; edits made to the mesh directly do not mark them dirty.
		if (dirtyBounds) {
			mesh.RecalculateBounds ();
			dirtyBounds = false;
		}
		return mesh.bounds;
	} }
    public int VertexCount { get { return mesh.vertexCount; } }

    public Vector3[] Vertices { get { return mesh.vertices; } set {
        mesh.vertices = value;
        dirtyBounds = true;
    } }
    public int[] Triangles { get { return mesh.triangles; } set { mesh.triangles = value; } }
    public Vector3[] Normals { get { return mesh.normals; } set { mesh.normals = value; } }
    public Color32[] Colors { get { return mesh.colors32; } set { mesh.colors32 = value; } }
    public Vector2[] Uv { get { return mesh.uv; } set { mesh.uv = value; } }
    public Vector2[] Uv2 { get { return mesh.uv2; } set { mesh.uv2 = value; } }
    public Vector2[] Uv3 { get { return mesh.uv3; } set { mesh.uv3 = value; } }
    public Vector2[] Uv4 { get { return mesh.uv4; } set { mesh.uv4 = value; } }
}
