/*
 * Stretches this object from start to end, also in edit mode: it takes start's position and
 * rotation, faces end, then scales along z to reach it.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LinkBetweenTransforms : MonoBehaviour
{
    public Transform start;
    public Transform end;

    Transform _transform;

    void Awake () 
	{
        _transform = transform;
	}
	
	void Update () 
	{
        //Transition
        if (start != null)
            _transform.position = start.position;

        //Rotation
        if (start != null)
            _transform.rotation = start.rotation;

        //Echelle
        if (end != null)
        {
            Vector3 endPosition = end.position;
            _transform.LookAt(endPosition);
            Vector3 scale = _transform.localScale;
            if (scale.z == 0)
            {
                scale.z = 1;
                _transform.localScale = scale;
            }
            // Without parent scaling this sets the z scale to the distance to end; a zero scale
            // was replaced by 1 above so the inverse transform stays defined.
            scale.z *= _transform.InverseTransformPoint(endPosition).z;
            _transform.localScale = scale;
        }	
	}
}
