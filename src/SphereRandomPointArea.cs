/*
 * Samples a random point from local bounds and converts it to world space; the gizmo uses
 * extents.x as its radius.
 */
using UnityEngine;

public class SphereRandomPointArea : RandomPointArea
{
	public Bounds bounds;

	public override Vector3 GetRandomPoint()
	{
		return transform.TransformPoint( RandomUtils.RandomInSphere( bounds ) );
	}

	void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.blue;
		Gizmos.DrawWireSphere( transform.position , bounds.extents.x );
	}
}
