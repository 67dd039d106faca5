/*
 * Makes this object follow a target transform each frame. Position and rotation each have their
 * own mode, speed and local-or-world choice, and share one mode switch: None keeps the value,
 * Immediate snaps, Linear moves at a fixed rate, and Lerp closes a fraction of the gap. Update
 * moves the position, then optionally lifts the object above raycast ground, then turns the
 * rotation. A null target stops all of it.
 */
using UnityEngine;

public class FollowTransform : MonoBehaviour 
{
	// ENUMS
	public enum Mode { None, Immediate, Linear, Lerp };
	
	// VARIABLES
	[Header("Target")]
	[SerializeField] private Transform target = null; // target transform to follow
	
	[Header("Position")]
	public Mode positionMode = Mode.None; // position mode
	public float positionSpeed = 1; // position speed used for the Linear and Lerp modes
	public bool useLocalPosition = false; // if true, use localPosition; otherwise use world position
	
	[Header("Rotation")]
	public Mode rotationMode = Mode.None; // rotation mode
	public float rotationSpeed = 1; // rotation speed used for the Linear and Lerp modes;
	public bool useLocalRotation = false; // if true, use localRotation; otherwise use world rotation
	

	private Transform _transform; // cached transform'
    public bool useTerrainElevation = false;

    public float altitudeMin = 30.0f;
    /// <summary>
    /// Used both as the world height the ground ray starts from and as the ray's length, so the ray
    /// only reaches down to y = 0.
    /// </summary>
    public float rayElevation = 500.0f;
    public string layerMask;

    int layerMaskIndex;

    public void SetNull()
    {
        Target = null;
    }

    void Awake()
    {
        _transform = transform;
        // The layer name is turned into a bitmask once here, so changing layerMask later has no
        // effect on the raycast.
        layerMaskIndex = LayerMask.GetMask(layerMask);
    }

    void Update()
    {
        if (target == null)
            return;

        // position
        if (positionMode != Mode.None)
        {
            if (useLocalPosition)
                _transform.localPosition = MoveVector3(_transform.localPosition, target.localPosition, positionMode, positionSpeed);
            else
                _transform.position = MoveVector3(_transform.position, target.position, positionMode, positionSpeed);
        }
        // Runs after the position step so the ground check sees this frame's new position, and it
        // runs even when positionMode is None.
        if (useTerrainElevation) UpdateElevation();
        // rotation
        if (rotationMode != Mode.None)
        {
            if (useLocalRotation)
                _transform.localRotation = MoveQuaternion(_transform.localRotation, target.localRotation, rotationMode, rotationSpeed);
            else
                _transform.rotation = MoveQuaternion(_transform.rotation, target.rotation, rotationMode, rotationSpeed);
        }
    }

    /// <summary>
    /// Gets the target.
    /// </summary>
    public Transform Target
    {
        set { target = value; }
        get { return target; }
    }

    /// <summary>
    /// Moves from one vector3 to another.
    /// </summary>
    private Vector3 MoveVector3(Vector3 current, Vector3 target, Mode mode, float speed)
    {
        switch (mode)
        {
            case Mode.Immediate:
                return target;
            case Mode.Linear:
                // Linear: at speed 5 and a 0.02 s frame the point moves at most 0.1 units, and it
                // stops exactly on the target.
                return Vector3.MoveTowards(current, target, speed * Time.deltaTime);
            case Mode.Lerp:
                // Lerp: speed 1 and a 0.02 s frame close 2% of the remaining gap, so motion slows
                // near the target; a product of 1 or more snaps onto it.
                return Vector3.Lerp(current, target, speed * Time.deltaTime);
            default:
                return current;
        }
    }

    /// <summary>
    /// Moves from one Quaternion to another.
    /// </summary>
    private Quaternion MoveQuaternion(Quaternion current, Quaternion target, Mode mode, float speed)
    {
        switch (mode)
        {
            case Mode.Immediate:
                return target;
            case Mode.Linear:
                return Quaternion.RotateTowards(current, target, speed * Time.deltaTime);
            case Mode.Lerp:
                return Quaternion.Slerp(current, target, speed * Time.deltaTime);
            default:
                return current;
        }
    }

    private void UpdateElevation()
    {
        Vector3 o = transform.position;
        RaycastHit hitInfo;
        Vector3 worldPointAboveEdge = o;
        worldPointAboveEdge.y = rayElevation;
        Ray mouseRay = new Ray(worldPointAboveEdge, -Vector3.up);

        if (Physics.Raycast(mouseRay, out hitInfo, rayElevation, layerMaskIndex))
        {

            Vector3 newPosition = hitInfo.point;
            // Only ever raises the object: at y 25 with ground at 12 and altitudeMin 30 the gap is
            // 13, so y becomes 42; higher positions are left alone.
            if ((o.y - newPosition.y) < altitudeMin)
            {
                o.y = newPosition.y + altitudeMin;
                transform.position = o;
            }
        }
    }

}
