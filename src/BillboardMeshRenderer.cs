using UnityEngine;
[ExecuteInEditMode]
public class BillboardMeshRenderer : MonoBehaviour
{
	public Mesh mesh;
	public Material material;
	private Transform myTransform;

	//Called in inspector when adding script
	private void Awake () 
	{
		myTransform = transform;
	}

	//Called when enabled
	private void OnEnable ()
	{
	}

	//Called after camera renders scene
	private void OnRenderObject ()
	{
		// Nothing is drawn until both a mesh and a material are assigned.
		if (material == null || mesh == null)
			return;

		// Camera.current is the camera rendering now, so the mesh is turned to face and drawn for
		// each camera in turn, and the transform's own rotation is restored afterwards.
		Camera mCamera = Camera.current;

		//Layer check
		if ((mCamera.cullingMask & (1 << gameObject.layer)) == 0)
			return;

		//Store transform rotation
		Quaternion origRotation = myTransform.localRotation;

		//Set transform rotation
		myTransform.rotation = mCamera.transform.rotation;

		//Recalculate transform
		Matrix4x4 Matrix = myTransform.localToWorldMatrix;

		//Revert transform rotation
		myTransform.localRotation = origRotation;

		//Start drawing
		for (int i=0; i<material.passCount; i++)
		{
			//Set current pass
			material.SetPass (i);

			//Draw mesh
			Graphics.DrawMeshNow (mesh, Matrix);
		}
	}
}
