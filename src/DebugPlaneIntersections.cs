/*
 * Draws a gizmo sphere wherever three of the assigned planes meet, testing each triple of planes
 * through PlaneUtility.TryGetIntersectionOf.
 */
using UnityEngine;

public class DebugPlaneIntersections : MonoBehaviour
{
	public DebugPlane[] planes;
	
	[Range(0, 100)]
	public float radius = 0.1F;

	public Color color = Color.yellow;

	void OnDrawGizmos()
	{
		Gizmos.color = color;

		var nPlanes = planes.Length;

		var result = Vector3.zero;
		
		// Indices run i > j > k, so each triple is visited once; with fewer than three planes
		// nothing is drawn.
		for(int i = nPlanes - 1; i >= 2; i--)
		{
			for(int j = i - 1; j >= 1; j--)
			{
				for(int k = j - 1; k >= 0; k--)
				{
					var p = planes[i].GetPlane();
					var q = planes[j].GetPlane();
					var r = planes[k].GetPlane();

					if(PlaneUtility.TryGetIntersectionOf(p, q, r, out result))
					{
						Gizmos.DrawSphere(result, radius);
					}
				}
			}
		}
	}
}
