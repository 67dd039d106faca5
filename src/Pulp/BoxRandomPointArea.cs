/*
 * Returns a random point inside a box given in local space, converted to world space.
 */
using UnityEngine;

namespace Pulp
{
	public class BoxRandomPointArea : RandomPointArea
	{
		public Bounds bounds;

		public override Vector3 GetRandomPoint()
		{
			return transform.TransformPoint( RandomUtils.RandomInBox( bounds ) );
		}

		void OnDrawGizmosSelected()
		{
			Gizmos.color = Color.blue;
			GizmosUtils.DrawWireCube( transform , bounds );
		}
	}
}
