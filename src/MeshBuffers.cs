/*
 * Keeps a mesh's vertex, index, normal, color and UV arrays in plain fields as an IMesh with no
 * Unity Mesh behind it, so AsMesh gives null. Normals are rebuilt from the triangle list on
 * request, and bounds are cached and recomputed lazily after Vertices is assigned.
 */
using UnityEngine;

public class MeshBuffers : IMesh {
    public string name;
    private Vector3[] vertices;
    private int[] triangles;
    private Vector3[] normals;
    private Color32[] colors;
    private Vector2[] uv;
    private Vector2[] uv2;
    private Vector2[] uv3;
    private Vector2[] uv4;

    private bool dirtyBounds;
    private Bounds bounds;

    /// <summary>
    /// Keeps the given arrays by reference, so later writes by the caller into them show through
    /// here.
    /// </summary>
    public MeshBuffers(string name, Vector3[] vertices,int[] triangles,Vector3[] normals,Color32[] colors,Vector2[] uv,Vector2[] uv2,Vector2[] uv3,Vector2[] uv4) {
        this.name = name;
        this.vertices = vertices;
        this.triangles = triangles;
        this.normals = normals;
        this.colors = colors;
        this.uv = uv;
        this.uv2 = uv2;
        this.uv3 = uv3;
        this.uv4 = uv4;
        // Forces the first Bounds read to compute the box.
        this.dirtyBounds = true;
    }

    public Mesh AsMesh() {
        return null;
    }

    public void RecalculateNormals() {
        // No triangles = no normals
        if (triangles == null || vertices == null)
            return;
        // Init normal array if null or not the same size as vertices
        if (normals == null || normals.Length != vertices.Length)
            normals = new Vector3[vertices.Length];
        // Else reset values to zero
        else {
            // Reusing the array needs the old sums cleared before accumulating again.
            for (int i=normals.Length-1;i>=0;i--)
                normals[i].x = normals[i].y = normals[i].z = 0f;
        }
        // Add all the triangles normal to their respective vertices normals
        int nbTrianglesIndices = triangles.Length;
        for (int i=0;i<nbTrianglesIndices;i+=3) {
            int v0 = triangles[i],
                v1 = triangles[i+1],
                v2 = triangles[i+2];
            Vector3 v0pos = vertices[v0];
            // Each face adds its unit normal, so face size does not weigh in; the winding v0→v1→v2
            // decides its side, and a zero-area face adds a zero vector.
            Vector3 newNormal = Vector3.Cross(
                vertices[v1]-v0pos,
                vertices[v2]-v0pos
            ).normalized;
            normals[v0] += newNormal;
            normals[v1] += newNormal;
            normals[v2] += newNormal;
        }
        // Normalize all normals
        for (int i=normals.Length-1;i>=0;i--)
            normals[i].Normalize();
    }
    public void RecalculateBounds() {
        if (vertices != null && vertices.Length > 0) {
            Bounds newBounds = new Bounds(vertices[0],Vector3.zero);
            // Vertex 0 already seeds the box, so the loop stops before it.
            for (int i=vertices.Length-1;i>0;i--)
                newBounds.Encapsulate(vertices[i]);
            bounds = newBounds;
        } else {
            // No vertices gives a zero-size box at the origin.
            bounds = new Bounds();
        }
        dirtyBounds = false;
    }

    public string Name { get { return name; } }
    public Bounds Bounds {
        get {
            if (dirtyBounds)
                RecalculateBounds();
            return bounds;
        }
    }

    public int VertexCount { get { return vertices.Length; } }

    /// <summary>
    /// Only assigning the array marks bounds dirty; writing into the returned array in place keeps
    /// the cached bounds.
    /// </summary>
    public Vector3[] Vertices { get { return vertices; } set {
        vertices = value;
        dirtyBounds = true;
    } }
    public int[] Triangles { get { return triangles; } set { triangles = value; } }
    public Vector3[] Normals { get { return normals; } set { normals = value; } }
    public Color32[] Colors { get { return colors; } set { colors = value; } }
    public Vector2[] Uv { get { return uv; } set { uv = value; } }
    public Vector2[] Uv2 { get { return uv2; } set { uv2 = value; } }
    public Vector2[] Uv3 { get { return uv3; } set { uv3 = value; } }
    public Vector2[] Uv4 { get { return uv4; } set { uv4 = value; } }
}
