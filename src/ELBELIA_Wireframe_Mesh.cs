/*
 * Switches a mesh between its own materials drawn as triangles and one wire material drawn as line
 * strips. It rebuilds the topology of each submesh's index list in place.
 */
using UnityEngine;

public class ELBELIA_Wireframe_Mesh {

	public MeshRenderer meshRenderer;
	public Material[] mats;
	public Material[] wireMats;
	public Mesh	mesh;

	public ELBELIA_Wireframe_Mesh(MeshRenderer meshRenderer,Material wireMat)
	{

		this.meshRenderer = meshRenderer;

		// The same mesh object is edited by Switch, so later topology changes apply to what this
		// filter renders.
		mesh = meshRenderer.gameObject.GetComponent<MeshFilter> ().mesh;

		mats = meshRenderer.materials;

		int l	= mats.Length;

		wireMats = new Material[l];

		// One wire material per slot keeps the slot count equal to the submesh count.
		for (int i = 0; i < l; i++) 
		{
			wireMats [i] = wireMat;
		}

	}

	public void Switch(bool isWire)
	{
		MeshTopology meshMode;
		if (isWire) 
		{
			meshRenderer.sharedMaterials = wireMats;
			meshMode = MeshTopology.LineStrip;
		} 
		else 
		{
			meshRenderer.sharedMaterials = mats;
			meshMode = MeshTopology.Triangles;
		}

		int subMeshCount	= mesh.subMeshCount;

		for (int i = 0, l = subMeshCount ; i < l; i++) {

			// The index list itself is reused unchanged: as a line strip, triangle corners are
			// joined in order.
			int [] indices	= mesh.GetIndices (i);

			mesh.SetIndices (indices, meshMode, i);

		}

	}

}
