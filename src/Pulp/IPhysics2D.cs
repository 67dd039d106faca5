/*
 * 2D shape queries: bounds, point containment and closest points, with contours adding normal
 * lookups; Capsule2D is stored as its two end circles.
 */
using UnityEngine;

namespace Pulp
{
	public interface IArea2D
	{
		Rect Bounds { get; }

		bool OverlapPoint(Vector2 point);
		Vector2 GetClosestPointOf(Vector2 point);
	}
	
	public interface IShapeContour2D : IArea2D
	{
		Vector2 GetClosestNormalMatchingPoint(Vector2 point, Vector2 normal, out Vector2 resultNormal);
		Vector2 GetNormalAt(Vector2 contourPoint);
	}

	public struct Capsule2D
	{
		public Circle start;
		public Circle end;
	}
}
