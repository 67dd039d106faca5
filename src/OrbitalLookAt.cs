using UnityEngine;
using UnityEngine.Events;

// Allows to indirectly set the position and rotation of the game object by setting its distance, pitch and yaw to the target,
// the space to be in (global or of the target) and the definition of the target to look at
// Note that the pitch and yaw are calculated respect to the forward of the space, not the game object
[ExecuteInEditMode]
public class OrbitalLookAt : MonoBehaviour 
{
    // the space to be in
	public enum Mode { WorldSpace, TargetLocalSpace };

	[SerializeField] Transform target; // the target to look at
	[SerializeField] Mode mode; // the space to be in
	/// <summary>
	/// Pitch and yaw are measured in the chosen space, and the object sits at -distance along the
	/// rotated forward axis.
	/// </summary>
	[SerializeField, Range(-90, 90)] float pitch; // the pitch of the game object to its target, in space
	[SerializeField, Range(0, 360)] float yaw; // the yaw of the game object to its target, in space
	[SerializeField] float distance = 10; // the distance of the game object to its target, in space
    [SerializeField, Range(-90, 90)] float pitchMin = -90; // the pitch limit enforced for pitch modifications                                                           
    [SerializeField, Range(-90, 90)] float pitchMax = 90; // the pitch limit enforced for pitch modifications

    public bool refreshEveryFrame = true; // must the game object be refreshed every frame, even if it was not modified since last Refresh
    public UnityEvent onRefresh = new UnityEvent(); // an event triggered when the game object is refreshed

    /// <summary>
    /// Starts true so the first Update always refreshes.
    /// </summary>
    bool dirty = true; // is the game object modified since last Refresh

    public Mode Space // gets / sets the space to be in; the game object is made dirty if the value is changed
	{
		get { return mode; }
		set
		{
			if (value != mode)
			{
				mode = value;
				dirty = true;
			}
		}
	}
    public Transform Target 
    {
        get { return target; }
        set
        {
            if (value != target)
            {
                target = value;
                dirty = true;
            }
        }
    }
    public float Distance 
    {
        get { return distance; }
        set
        {
            if (value != distance)
            {
                distance = value;
                dirty = true;
            }
        }
    }
    public float Pitch
    {
        get { return pitch; }
        set
        {
            // The comparison is made before clamping, so setting an out-of-range value equal to
            // the stored pitch is ignored.
            if (value != pitch)
            {
                pitch = Mathf.Clamp(value, pitchMin, pitchMax);
                dirty = true;
            }
        }
    }
    public float Yaw
    {
        get { return yaw; }
        set
        {
            if (value != yaw)
            {
                // C# % keeps the sign, so -30 stays -30, not 330, and a yaw of 370 becomes 10.
                yaw = value % 360;
                dirty = true;
            }
        }
    }

    void OnEnable()
    {
        dirty = true;
    }

    void OnValidate()
    {
        if (Application.isEditor)
        {
            // Clamps to the full range, not to pitchMin and pitchMax, so the inspector can hold a
            // pitch outside those limits.
            pitch = Mathf.Clamp(pitch, -90, 90);
            yaw = yaw % 360;
            dirty = true;
        }
    }

    void Update()
    {
        // With refreshEveryFrame set, target movement is followed even though no property changed.
        if (refreshEveryFrame || dirty)
            Refresh();
    }

    public void SetDirty()
    {
        dirty = true;
    }

	public void Refresh()
    {
        if (target != null)
        {
            Quaternion localRotation = Quaternion.Euler(pitch, yaw, 0);
            // For example, pitch 0, yaw 0 and distance 10 put the object 10 units behind the
            // target along its forward axis, facing it.
            Vector3 localOffset = localRotation * new Vector3(0, 0, -distance);

            Transform t = transform;
            if (mode == Mode.WorldSpace)
            {
                t.position = target.position + localOffset;
                t.rotation = localRotation;
            }
            else
            {
                // In TargetLocalSpace the offset is scaled by the target's scale, so distance is
                // in target units.
                t.position = target.TransformPoint(localOffset);
                t.rotation = target.rotation * localRotation;
            }
        }

        // onRefresh fires even when there is no target.
        dirty = false;
        onRefresh.Invoke();
    }

    // Rotates the game object around its target relatively to the yaw
    public void AddYaw(float yaw)
    {
        Yaw += yaw;
    }

    // Rotates the game object around its target relatively to the pitch
    public void AddPitch(float pitch)
    {
        Pitch += pitch;
    }

    // Negates pitch and yaw
    public void ReverseDirection()
    {
        // The assignments go through the properties, so the new pitch is clamped to pitchMin and
        // pitchMax.
        Pitch = -pitch;
        Yaw = -yaw;
    }

    // Set the distance of the game object to its target the current distance
    public void UseCurrentDistance()
    {
        if (target != null)
        {
            if (mode == Mode.WorldSpace)
                Distance = (target.position - transform.position).magnitude;
            else
                Distance = target.InverseTransformPoint(transform.position).magnitude;
        }
    }

    // Sets the distance and move the target so that the game object keeps the same position
    public void SetDistanceMoveTarget(float value)
    {
        // Places the target along the current view so the object stays where it is after the
        // distance changes. target must not be null.
        if (mode == Mode.WorldSpace)
            target.position = transform.position + value * transform.forward;
        else
            target.position = transform.position + target.TransformVector(Quaternion.Euler(pitch, yaw, 0) * new Vector3(0, 0, value));
        Distance = value;
    }
}
