/*
 * Copies this object's position, rotation and scale onto a target transform in LateUpdate, after
 * Update, so the target matches this frame's pose. Each of the three channels is set separately to
 * world space, local space or left alone (None), and nothing happens while target is null.
 */
using UnityEngine;

public class ConstraintTargetTransform : MonoBehaviour
{
	public enum Mode {None, WorldSpace, LocalSpace}

    public Transform target;
	public Mode position = Mode.None;
	public Mode rotation = Mode.None;
	public Mode scale = Mode.None;
	/// <summary>
	/// Cached in Awake so LateUpdate reuses it.
	/// </summary>
	Transform _transform;

	void Awake ()
	{
		_transform = transform;
	}

    void LateUpdate()
    {
		if (target != null)
		{
	        switch (position)
	        {
	        case Mode.WorldSpace :
				target.position = _transform.position;
	            break;
	        case Mode.LocalSpace :
				target.localPosition = _transform.localPosition;
	            break;
	        }

	        switch (rotation)
	        {
	        case Mode.WorldSpace :
				target.rotation = _transform.rotation;
	            break;
	        case Mode.LocalSpace :
				target.localRotation = _transform.localRotation;
	            break;
	        }

	        switch (scale)
	        {
	        case Mode.WorldSpace :
				// World scale is applied only when the target has a parent; a root target keeps
				// its scale.
				if (target.parent != null)
				{
					Vector3 parentScale = target.parent.lossyScale;
					target.localScale = Vector3.one;
					// The source's lossy scale is rotated into the target's frame, then divided
					// per axis by the parent's lossy scale; with identity rotations, source
					// (2,2,2) under parent (4,1,1) gives local scale (0.5,2,2).
					Vector3 s = Quaternion.Inverse(target.rotation) * _transform.lossyScale;
					target.localScale = new Vector3(s.x / parentScale.x, s.y / parentScale.y, s.z / parentScale.z);
				}
            	break;
	        case Mode.LocalSpace :
				target.localScale = _transform.localScale;
	            break;
	        default:
	        	break;
	        }
		}
    }
}
