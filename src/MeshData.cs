/*
 * Builds vertex, edge and face adjacency over an IMesh once, at construction, and routes later
 * geometry and color changes back through it. The constructor gives each vertex a VertexData
 * listing the triangle-buffer positions that use it, each triangle a FaceData, and each triangle
 * corner an EdgeData shared through edgeMap by the faces meeting on that edge. Property setters
 * write to the mesh and raise onGeometryChanged or onColorsChanged. Registered vertex
 * transformations are applied per vertex from initialPosition, grouped by their Order, and the
 * result is written back through Vertices.
 */
using UnityEngine;
using UnityEngine.Events;

using System.Collections.Generic;

public class MeshData {
	public UnityEvent onGeometryChanged = new UnityEvent();
	public UnityEvent onColorsChanged = new UnityEvent();

	private IMesh mesh;
	public VertexData[] vertexSet;
	public EdgeData[] edges;
	public Dictionary<EdgeId,EdgeData> edgeMap;
	public FaceData[] faces;
	private List<IVerticesTransformation> verticesTransformations = new List<IVerticesTransformation>();

    public MeshData(Mesh _mesh) : this(new MeshAdapter(_mesh)) {}
	public MeshData(IMesh _mesh) {
		mesh = _mesh;

		Vector3[] vertices = _mesh.Vertices;
		int nbVertices = _mesh.VertexCount;
		int[] tris = _mesh.Triangles;

		vertexSet = new VertexData[nbVertices];
		for (int i=0;i!=nbVertices;i++) {
			var vd = new VertexData(i,vertices[i]);
			vertexSet[i] = vd;
		}

		int nbFaces = tris.Length/3;
		faces = new FaceData[nbFaces];
		// One slot per triangle corner: edges[k] is the edge starting at buffer position k;
		// FaceCount rereads Triangles and equals nbFaces here.
		edges = new EdgeData[3 * FaceCount];
		edgeMap = new Dictionary<EdgeId, EdgeData> (4 * nbFaces / 3);
		for (int i=0;i!=nbFaces;i++) {
			int bufferIndex = 3 * i; // Buffer index for each face's information

			VertexData v0v = vertexSet [tris [bufferIndex]],
			v1v = vertexSet [tris [bufferIndex + 1]],
			v2v = vertexSet [tris [bufferIndex + 2]];

			v0v.AddIndex (bufferIndex);
			v1v.AddIndex (bufferIndex + 1);
			v2v.AddIndex (bufferIndex + 2);

			FaceData faceData = new FaceData (this, i);
			faces[i] = faceData;

			RegisterEdge (v0v, v1v, bufferIndex);
			RegisterEdge (v1v, v2v, bufferIndex + 1);
			RegisterEdge (v2v, v0v, bufferIndex + 2);
		}

		// The lists grew while faces were read; trimming drops the spare capacity once no more
		// indices are added here.
		for (int i=nbVertices-1;i>=0;i--)
			vertexSet [i].indices.TrimExcess();
	}

    public Mesh GetMesh() {
        // Null when no Unity Mesh backs the data, as with MeshBuffers.
        return mesh != null ? mesh.AsMesh() : null;
    }

	public Vector3[] Vertices { get { return mesh.Vertices; } set {
        mesh.Vertices = value;
        onGeometryChanged.Invoke();
	} }
	public int[] Triangles { get { return mesh.Triangles; } set {
        mesh.Triangles = value;
        onGeometryChanged.Invoke();
    } }
	public Vector3[] Normals { get {
		Vector3[] normals = mesh.Normals;
        // A mismatched normal array yields a fresh zero array of VertexCount length, which is not
        // stored back into the mesh.
        return normals.Length == mesh.VertexCount ? normals : new Vector3[mesh.VertexCount];
	} set {
        mesh.Normals = value;
        onGeometryChanged.Invoke();
    } }
	public Color32[] Colors { get {
		Color32[] colors = mesh.Colors;
		return colors.Length == mesh.VertexCount ? colors : new Color32[mesh.VertexCount];
	} set {
        mesh.Colors = value;
        onColorsChanged.Invoke();
    } }

	public int VertexCount { get { return mesh.VertexCount; } }
	public int FaceCount { get { return mesh.Triangles.Length/3; } } // Triangles = 3 * Faces
    public Bounds Bounds { get { return mesh.Bounds; } }

	/// <summary>
	/// Same pairing as EdgeMap.RegisterEdge, keyed by VertexData ids.
	/// </summary>
	private void RegisterEdge(VertexData v1,VertexData v2,int index) {
		var id = new EdgeId(v1.id,v2.id);
		EdgeData edgeData;
		// Edge already exists
		if (edgeMap.TryGetValue(id,out edgeData)) {
			edgeData.index2 = index;
		// Edge is new
		} else {
			edgeData = new EdgeData(id,index);
			edgeMap[id] = edgeData;
		}
		edges[index] = edgeData;
	}

    public void RecalculateNormals() {
        mesh.RecalculateNormals();
        onGeometryChanged.Invoke();
    }

	// Change all vertices' positions to the initial position (but not their normals)
	public void RestoreInitialPositions() {
		Vector3[] output = Vertices;
		if (output == null)
			return;
		foreach (VertexData v in vertexSet)
			output[v.id] = v.initialPosition;
		// Assigning back pushes the array into the mesh and raises onGeometryChanged.
		Vertices = output;
	}

	// Remove all transformations
	public void ClearTransformations() {
		verticesTransformations.Clear ();
	}
	// Add a transformation (won't add the transformation if already contained)
	public void AddTransformation(IVerticesTransformation transformation) {
		// Add the transformation only if it is absent from the list
		CollectionUtils.AddIfNotContained (verticesTransformations, transformation);
	}
	// Remove a transformation
	public void RemoveTransformation(IVerticesTransformation transformation) {
		verticesTransformations.Remove (transformation);
	}
	// Restore all vertices' positions (shorthand to RestoreInitialPositions)
	public void UnapplyTransformations() {
		RestoreInitialPositions ();
	}
	// Back to the initial positions and apply all transformations
	public void ApplyTransformations() {
		ApplyTransformationsTo (vertexSet);
	}
    // Apply all transformations on specified vertices set
    public void ApplyTransformationsTo(IEnumerable<VertexData> vertices) {
        // New vertices array
        Vector3[] newVertices = Vertices;
        // Get the transformations
        List<IVerticesTransformation> vts = this.verticesTransformations;
        int nbVts = vts.Count;
        // Order transformations
        vts.Sort(delegate(IVerticesTransformation t1, IVerticesTransformation t2) {
            return t1.Order.CompareTo(t2.Order);
        });
        if (nbVts > 0) {
            int currentOrder = vts[0].Order;
            foreach (VertexData vd in vertices) {
                int orderToUse = currentOrder;
                Vector3 referencePosition = vd.initialPosition;
                Vector3 currentPosition = referencePosition;
                // Transformations sharing an Order all receive the same referencePosition while
                // currentPosition chains through them: with orders 0,0,1 the first gets (initial,
                // initial) and gives c1, the second gets (initial, c1) and gives c2, the third
                // gets (c2, c2).
                for (int i=0;i!=nbVts;i++) {
                    IVerticesTransformation vt = vts[i];
                    int vertexOrder = vt.Order;
                    // Apply previous transformations when entering a new order
                    if (vertexOrder != orderToUse) {
                        referencePosition = currentPosition;
                        orderToUse = vertexOrder;
                    }
                    currentPosition = vt.GetTransformedPosition(this,vd,referencePosition,currentPosition);
                }
                // Only vertices in the given set change; other entries keep what Vertices
                // returned.
                newVertices[vd.id] = currentPosition;
            }
        } else {
            // With no transformations the given vertices go back to their initial positions.
            foreach (VertexData vd in vertices)
                newVertices[vd.id] = vd.initialPosition;
        }
        Vertices = newVertices;
    }
}
