/*
 * Returns a random point in an upright cylinder in local space, converted to world space;
 * segmentCount only affects the editor gizmo.
 */
using UnityEngine;

namespace Pulp
{
	public class CylinderRandomPointArea : RandomPointArea
	{
		public float radius;
		public float height;
		public int segmentCount;

		public override Vector3 GetRandomPoint()
		{
			return transform.TransformPoint( RandomUtils.RandomInCylinder( Vector3.zero , height , radius ) );
		}


		void OnDrawGizmosSelected()
		{
			Vector3 top = transform.position;
			top.y += height;

			Gizmos.color = Color.blue;
			GizmosUtils.DrawWireCylinder( transform.position , top , radius , segmentCount );
		}
	}
}
