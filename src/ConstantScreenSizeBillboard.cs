/*
 * Keeps an object at a constant apparent size on screen by rescaling it just before each camera
 * culls. OnEnable hooks OnCameraPreRender into Camera.onPreCull. Each camera that sees the
 * object's layer then turns the object toward itself and sets its world scale to scaleFactor times
 * the height of that camera's view at the object's distance. OnDisable unhooks the handler and
 * collapses the scale to zero, as Start does.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ConstantScreenSizeBillboard : MonoBehaviour 
{
	public enum BillboardMethodType {
		None,
		LookAt,
		CopyRotation
	}

	public enum DistanceMethodType {
		Depth,
		Distance,
		Median
	}

	[SerializeField] private Vector3 scaleFactor = Vector3.one;
	[SerializeField] private BillboardMethodType billboardMethod = BillboardMethodType.CopyRotation;
	[SerializeField] private DistanceMethodType distanceMethod = DistanceMethodType.Median;

	public void Start()
	{
		// Scale starts at zero so the object is not drawn at its authored size before the first
		// camera callback rescales it.
		transform.localScale = Vector3.zero;	
	}

	public Vector3 ScaleFactor{
		get{ return scaleFactor; }
		set{ scaleFactor = value; }
	}

	public BillboardMethodType BillboardMethod{
		get{ return billboardMethod; }
		set{ billboardMethod = value; }
	}

	public DistanceMethodType DistanceMethod{
		get{ return distanceMethod; }
		set{ distanceMethod = value; }
	}

	public void SetUniformScaleFactor(float value){
		ScaleFactor = new Vector3(value, value, value);
	}
	
	public void OnEnable()
	{
		Camera.onPreCull += OnCameraPreRender;
	}

	public void OnDisable()
	{
		transform.localScale = Vector3.zero;
		Camera.onPreCull -= OnCameraPreRender;
	}

	public void OnCameraPreRender(Camera camera)
	{
		// Cameras whose culling mask excludes this object's layer leave rotation and scale
		// untouched.
		if ((1 << gameObject.layer & camera.cullingMask) == 0) {
			return;
		}

		switch(billboardMethod){
			case BillboardMethodType.None:
				break;
		case BillboardMethodType.LookAt:
			transform.LookAt(camera.transform.position);
				break;
		case BillboardMethodType.CopyRotation:
			transform.rotation = camera.transform.rotation;
			break;
		}
		float diameter = 0;
		// For an orthographic camera the view height is twice orthographicSize, whatever the
		// distance.
		if(camera.orthographic){
			diameter = camera.orthographicSize * 2;
		} else {
		float distance = 0;
		switch (distanceMethod) {
		case DistanceMethodType.Depth:
			distance = GetDepth (camera);
			break;
		case DistanceMethodType.Distance:
			distance = GetDistance (camera);
			break;
		case DistanceMethodType.Median:
			distance = 0.5f * (GetDepth (camera) + GetDistance (camera));
			break;
		}

		// An object at or behind the camera gives distance 0, which leaves diameter at 0 and the
		// object scaled to nothing. Example: distance 10 with fieldOfView 60 gives 2 * 10 *
		// tan(30°) ≈ 11.55.
		if (distance > 0) {
			diameter = 2f * distance * Mathf.Tan (Mathf.Deg2Rad * 0.5f * camera.fieldOfView);
		}
		}
		transform.SetLossyScale (scaleFactor * diameter);
	}

	private float GetDepth (Camera camera) {
		var myTransform = camera.transform;
		// Depth along the camera's forward axis, clamped so points behind the camera return 0.
		return Mathf.Max(0f, Vector3.Dot(myTransform.forward, transform.position - myTransform.position));
	}

	private float GetDistance (Camera camera) {
		var myTransform = camera.transform;
		return Vector3.Distance (transform.position, myTransform.position);
	}
}
