/*
 * Builds a grid mesh of rows by columns cells spanning four corner transforms and assigns it to
 * the sibling MeshFilter. LateUpdate converts the corners into local space and compares them with
 * the positions last used. It calls GenerateQuad when any corner moved, or when OnValidate or
 * OnEnable set needsRefresh. GenerateQuad either overwrites the filter's shared mesh or creates a
 * mesh it owns in lastGeneratedMesh, destroying the previous one, and then raises onMeshUpdated.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(MeshFilter))]
public class DynamicQuad : MonoBehaviour {

	[Header("Options")]
	public int rows = 10;
	public int columns = 10;

	[Header("Events")]
	public MeshEvent onMeshUpdated = new MeshEvent();
	
	[Header("Corners")]
	public Transform corner00;
	public Transform corner01;
	public Transform corner10;
	public Transform corner11;

	[SerializeField]
	private bool applyToSharedMesh = false;
	public bool keepMeshInMemory = false;

	private Transform _transform;
	private MeshFilter meshFilter;

	private Vector3 lastPos00;
	private Vector3 lastPos01;
	private Vector3 lastPos10;
	private Vector3 lastPos11;

	private bool needsRefresh = true;

	private Mesh lastGeneratedMesh;
	
	void Awake() {
		_transform = transform;
		meshFilter = GetComponent<MeshFilter>();
	}

	void OnValidate() {
		rows = Mathf.Max(1, rows);
		columns = Mathf.Max(1, columns);
		needsRefresh = true;
	}

	void OnEnable() {
		needsRefresh = true;
	}

	void OnDisable() {
		if (lastGeneratedMesh != null) {
			UnityEngine.Object.Destroy(lastGeneratedMesh);
			lastGeneratedMesh = null;
		}
	}
	
	void LateUpdate() {
		if (corner00 == null || corner01 == null || corner10 == null || corner11 == null) {
			return;
		}

		Vector3 p00 = _transform.InverseTransformPoint(corner00.position);
		Vector3 p01 = _transform.InverseTransformPoint(corner01.position);
		Vector3 p10 = _transform.InverseTransformPoint(corner10.position);
		Vector3 p11 = _transform.InverseTransformPoint(corner11.position);

		// A corner moving by at least Mathf.Epsilon in squared distance triggers a rebuild; the
		// stored positions start at zero, but needsRefresh begins true so the first frame builds
		// regardless.
		if ((p00 - lastPos00).sqrMagnitude >= Mathf.Epsilon
			|| (p01 - lastPos01).sqrMagnitude >= Mathf.Epsilon
			|| (p10 - lastPos10).sqrMagnitude >= Mathf.Epsilon
			|| (p11 - lastPos11).sqrMagnitude >= Mathf.Epsilon) {
			needsRefresh = true;
		}
		
		if (needsRefresh) {
			GenerateQuad(p00, p01, p10, p11);
			
			lastPos00 = p00;
			lastPos01 = p01;
			lastPos10 = p10;
			lastPos11 = p11;
			
			needsRefresh = false;
		}
	}
	
	void GenerateQuad(Vector3 p00, Vector3 p01, Vector3 p10, Vector3 p11) {

		// Only a mesh this component created is destroyed; a shared mesh reused through
		// applyToSharedMesh is overwritten, not freed.
		if (lastGeneratedMesh != null) {
			UnityEngine.Object.Destroy(lastGeneratedMesh);
			lastGeneratedMesh = null;
		}
		Mesh mesh = applyToSharedMesh ? meshFilter.sharedMesh : null;
		if (mesh == null) {
			mesh = new Mesh();
			mesh.name = name + "_GeneratedMesh";
			lastGeneratedMesh = mesh;
		}
		
		Vector3[] vertices = new Vector3[(rows + 1) * (columns + 1)];
		int[] triangles = new int[6 * (rows * columns)];
		
		Vector3 currVertCol = p00;
		Vector3 currVertLine = p01;
		// Both step vectors divide by rows: the p00→p10 and p01→p11 edges are each cut into rows
		// segments, and each grid row is then cut into columns segments between its two edge
		// points.
		Vector3 incCol = (1f / rows) * (p10 - p00);
		Vector3 incLine = (1f / rows) * (p11 - p01);
		
		int vi = 0;
		for (int i = 0; i <= rows; ++i) {
			Vector3 currVert = currVertCol;
			Vector3 inc = (1f / columns) * (currVertLine - currVertCol);
			for (int j = 0; j <= columns; ++j) {
				vertices[vi] = currVert;
				vi++;
				currVert += inc;
			}
			currVertCol += incCol;
			currVertLine += incLine;
		}
		
		vi = 0;
		int ti = 0;
		bool split = false;
		for (int i = 0; i < rows; ++i) {
			split = ((i & 1) != 0);
			for (int j = 0; j < columns; ++j) {
				// ti equals i*columns+j, so A = i*(columns+1)+j is the cell's first vertex and C,
				// D sit one vertex row further; e.g. columns=2, i=1, j=0 gives A=3, B=4, C=6, D=7.
				int A = ti + i;
				int B = A + 1;
				int C = B + columns;
				int D = C + 1;
				vi = 6 * ti;
				// The diagonal alternates per cell and its starting choice flips per row, giving a
				// checkerboard of B–C and A–D splits.
				if (split) {
					triangles[vi++] = A;
					triangles[vi++] = B;
					triangles[vi++] = C;
					triangles[vi++] = B;
					triangles[vi++] = D;
					triangles[vi++] = C;
				} else {
					triangles[vi++] = A;
					triangles[vi++] = B;
					triangles[vi++] = D;
					triangles[vi++] = A;
					triangles[vi++] = D;
					triangles[vi++] = C;
				}
				split = !split;
				++ti;
			}
		}
		
		mesh.Clear(false);
		mesh.MarkDynamic();
		mesh.vertices = vertices;
		mesh.triangles = triangles;
		mesh.RecalculateNormals();
		// When keepMeshInMemory is false the CPU copy of a mesh created here is released, so it
		// cannot be read or edited later; an overwritten shared mesh stays readable.
		mesh.UploadMeshData(!keepMeshInMemory && mesh == lastGeneratedMesh);
		
		meshFilter.sharedMesh = mesh;
		onMeshUpdated.Invoke(mesh);
	}
}
