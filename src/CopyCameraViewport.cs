/*
 * Keeps this object's camera viewport rectangle equal to a source camera's. It copies in OnEnable,
 * in OnValidate in the editor, every LateUpdate while refreshEveryFrame is set, and when Source
 * changes while active, and it also runs in edit mode.
 */
using UnityEngine;


[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
public class CopyCameraViewport : MonoBehaviour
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
			// Fetched here when missing because OnValidate and the Source setter can run before
			// Awake.
			if( _camera == null )
				_camera = GetComponent<Camera>();

			// Camera.rect is the normalized viewport, so both cameras cover the same fraction of
			// the screen.
			_camera.rect = source.rect;
		}
	}
}
