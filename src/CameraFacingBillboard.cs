/*
 * In LateUpdate, after other movement, turns this object to the render camera's rotation so it
 * lies flat toward the screen, using the camera transform cached in Start.
 */
using UnityEngine;
using UnityEngine.Events;

public class CameraFacingBillboard : MonoBehaviour
{
	private Transform cameraRender;

	void Start()
	{
		cameraRender = Camera_Manager.instance.cameraRender.transform;
	}
	
	void LateUpdate()
	{
		if(cameraRender != null)
			transform.LookAt(transform.position + cameraRender.transform.rotation * Vector3.forward,
				cameraRender.transform.rotation * Vector3.up);
	}
}
