/*
 * Draws the outline of a triangle whose corners follow three transforms, and hands their current
 * world positions to other code as a Triangle3.
 */
using UnityEngine;

public class DebugTriangle : MonoBehaviour
{
	public Transform v0;
	public Transform v1;
	public Transform v2;

	public Color color = Color.blue;

	void OnDrawGizmos()
	{
		if(v0 == null || v1 == null || v2 == null)
		{
			return;
		}

		Gizmos.color = color;


		var p0 = v0.position;
		var p1 = v1.position;
		var p2 = v2.position;

		Gizmos.DrawLine(p0, p1);
		Gizmos.DrawLine(p1, p2);
		Gizmos.DrawLine(p2, p0);
	}

	/// <summary>
	/// False until all three corners are assigned.
	/// </summary>
	public bool TryGetTriangle(out Triangle3 triangle)
	{
		if(v0 == null || v1 == null || v2 == null)
		{
			// The default triangle only fills the out parameter; callers must check the false
			// result before using it.
			triangle = new Triangle3();
			return false;
		}

		triangle = new Triangle3(v0.position, v1.position, v2.position);
		return true;
	}
}
