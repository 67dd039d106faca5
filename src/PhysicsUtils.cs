/*
 * Geometric helpers for rays, axis-aligned bounds and spheres, computed without the physics
 * engine. RaycastBounds intersects a ray with a box by clipping it against each axis slab.
 * GetBoundsDistance measures the gap between two boxes axis by axis. The sphere-cast pair finds
 * where a ray first touches a sphere around a point.
 */
using UnityEngine;

public static class PhysicsUtils {

	/// <summary>
	/// Equivalent to calling Physics.RayCast(ray, out t) without raycasting any collider
	/// </summary>
	public static bool RaycastBounds(Ray ray, Bounds bounds, out FloatRange intersection)
	{
		var min = bounds.min;
		var max = bounds.max;
        float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
		for (int i = 2; i >= 0; --i) {
			float direction = ray.direction[i];
			// A ray parallel to this axis never crosses the slab, so an origin outside it sets
			// tmax to -infinity and the result is false.
			if (direction == 0) {
				if (ray.origin[i] < min[i] || ray.origin[i] > max[i])
					tmax = float.NegativeInfinity;
				continue;
			}
			float invD = 1 / direction;
			float origin = ray.origin[i];
			float t1, t2;
			// With a negative direction the max plane is entered first, so the two values are
			// swapped to keep t1 as entry and t2 as exit.
			if (invD > 0) {
				t1 = (min[i] - origin) * invD;
				t2 = (max[i] - origin) * invD;
			} else {
				t2 = (min[i] - origin) * invD;
				t1 = (max[i] - origin) * invD;
			}
			if (t1 > tmin)
				tmin = t1;
			if (t2 < tmax)
				tmax = t2;
		}
		// tmin is negative when the origin is inside the box. Example: origin 0 heading along +x
		// in a box from -1 to 1 gives tmin -1, tmax 1.
		intersection = new FloatRange(tmin, tmax);
		return tmax >= tmin;
	}

	public static float GetBoundsDistance(Bounds b1, Bounds b2)
	{
		var min1 = b1.min;
		var max1 = b1.max;
		var min2 = b2.min;
		var max2 = b2.max;
		var v = new Vector3();
		v.x = GetBoundsDistance1D(min1.x, max1.x, min2.x, max2.x);
		v.y = GetBoundsDistance1D(min1.y, max1.y, min2.y, max2.y);
		v.z = GetBoundsDistance1D(min1.z, max1.z, min2.z, max2.z);
		return v.magnitude;
	}

	public static float GetBoundsDistance1D(float min1, float max1, float min2, float max2)
	{
		// Gap between two intervals, zero when they overlap. Example: [0,2] and [5,6] give max(0,
		// 0-6, 5-2) = 3.
		return Mathf.Max(0f, min1 - max2, min2 - max1);
	}

	/// <summary>
	/// Gets the distance of the collision along the ray with sphere. 
	/// </summary>
	public static bool TryGetSphereCastCollisionDistance(Vector3 v, Ray ray, float sqrRadius, out float distance)
	{
		var diff = v - ray.origin;
		var vd = Vector3.Dot(diff, ray.direction);
		// vd is how far along the ray the centre projects. A centre behind the origin reports a
		// hit at distance 0.
		if (vd < 0) {
			distance = 0;
			return true;
		}
		var sqrVd = vd * vd;
		// dis is the squared distance from the centre to the ray's line; a hit lies sqrt(sqrRadius
		// - dis) before the closest point. Example: centre 5 ahead on the ray with sqrRadius 4
		// gives 5 - 2 = 3. A miss reports the distance to the point of closest approach.
		var dis = diff.sqrMagnitude - sqrVd;					
		var dif = sqrRadius - dis;
		if (dif > 0) {
			distance = vd - Mathf.Sqrt(dif);
			return true;
		} else {
			distance = vd;
			return false;
		}
	}


	public static float GetSphereCastCollisionDistance(Vector3 v, Ray ray, float sqrRadius)
	{
		float distance;
		// The hit flag is dropped, so a miss still returns the distance to the closest approach.
		TryGetSphereCastCollisionDistance(v, ray, sqrRadius, out distance);
		return distance;
	}

}
