/*
 * Colors a gizmo sphere at this object by whether the two referenced triangles collide according
 * to TriangleUtils.Collide.
 */
using UnityEngine;

public class DebugTriangleIntersection : MonoBehaviour
{
	[Header("Triangle")]
	public DebugTriangle triangle1;
	public DebugTriangle triangle2;
	public float radius;
	
	[Header("Debug")]
	public Color noCollisionColor = Color.black;
	public Color collisionColor = Color.green;

	void OnDrawGizmos()
	{
		if(triangle1 == null || triangle2 == null)
		{
			return;
		}
		
		Triangle3 t1, t2;

		// Short-circuits, so a triangle missing a corner skips the collision test and gets
		// noCollisionColor.
		if(triangle1.TryGetTriangle(out t1) && triangle2.TryGetTriangle(out t2) && TriangleUtils.Collide(t1, t2))
		{
			Gizmos.color = collisionColor;
		}
		else
		{
			Gizmos.color = noCollisionColor;
		}
		
		Gizmos.DrawSphere(transform.position, radius);
	}
}
