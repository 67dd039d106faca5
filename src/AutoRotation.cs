/*
 * Spins the object around its local up axis at speedRotation degrees per second while the flag is
 * set.
 */
using UnityEngine;

public class AutoRotation : MonoBehaviour 
{
	public float speedRotation = 5;
	private bool rotate;
	public bool Rotate {get{return rotate;}}
	private Vector3 rotation;

	void Update () 
	{
		if(rotate)
		{
			transform.Rotate(Vector3.up * Time.deltaTime * speedRotation);
		}
	}

	public void StartRotation()
	{
		rotate = true;
	}
	public void StopRotation()
	{
		rotate = false;
	}
}
