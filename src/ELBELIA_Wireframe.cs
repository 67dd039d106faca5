/*
 * Toggles wireframe display for every MeshRenderer under this object. Start wraps each renderer in
 * an ELBELIA_Wireframe_Mesh that shares wireMat, and Switch flips one flag and passes it to every
 * wrapper.
 */
using UnityEngine;

public class ELBELIA_Wireframe : MonoBehaviour {
	public Material wireMat;
	
	private ELBELIA_Wireframe_Mesh[] wireframeMeshs;
	private bool isWire;
	
	void Start()
	{
		Collect();
	}
	

	void Collect ()
	{
		MeshRenderer[] arrMesh = GetComponentsInChildren<MeshRenderer>();
		int nbPart = arrMesh.Length;

		wireframeMeshs = new ELBELIA_Wireframe_Mesh[nbPart];

		for(int i=0; i < nbPart;i++)
		{
			wireframeMeshs[i] = new ELBELIA_Wireframe_Mesh(arrMesh[i], wireMat);
		}
		
	}

	public void Switch()
	{
		isWire = isWire? false : true;

		// Switch depends on Start having run Collect first; before that the array is null.
		for(int i=0,nbPart = wireframeMeshs.Length ; i < nbPart ;i++)
		{
			wireframeMeshs[i].Switch( isWire );
		}
	}
}
