/*
 * Keeps this object's camera projection matched to a source camera: projection mode, orthographic
 * size, field of view and clip planes. Copies happen in OnEnable, in OnValidate in the editor,
 * every LateUpdate while refreshEveryFrame is set, and when Source changes while active. It also
 * runs in edit mode.
 */
using UnityEngine;


[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
public class CopyCameraFrustum : MonoBehaviour
{
	[SerializeField]
	Camera source;

	[SerializeField]
	bool refreshEveryFrame = true;

	Camera _camera;


	public Camera Source
	{
		get
		{
			return source;
		}

		set
		{
			if( value != source )
			{
				source = value;
				if( isActiveAndEnabled )
					Refresh();
			}
		}
	}


	public bool RefreshEveryFrame
	{
		get
		{
			return refreshEveryFrame;
		}

		set
		{
			refreshEveryFrame = value;
		}
	}


	void Awake()
	{
		_camera = GetComponent<Camera>();
	}


	void OnValidate()
	{
		if( Application.isEditor )
			Refresh();
	}

	
	void OnEnable()
	{
		Refresh();
	}

	
	void LateUpdate()
	{
		if( refreshEveryFrame )
			Refresh ();
	}
	
	
	public void Refresh()
	{
		if( source != null )
		{
			// OnValidate and the Source setter can run before Awake has cached the camera, so it
			// is fetched here when missing.
			if( _camera == null )
				_camera = GetComponent<Camera>();
			
			// Both the orthographic size and the field of view are copied whatever the mode, so
			// switching projection later keeps both in step.
			_camera.orthographic = source.orthographic;
			_camera.orthographicSize = source.orthographicSize;
			_camera.fieldOfView = source.fieldOfView;
			_camera.nearClipPlane = source.nearClipPlane;
			_camera.farClipPlane = source.farClipPlane;
		}
	}
}
