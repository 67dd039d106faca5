using UnityEngine;
using System.Collections.Generic;

/// <summary>SvoVoxelsSphereCast enumerates all the voxels inside a sphere that moves along a specified ray.</summary>
public class SvoVoxelsSphereCast: IEnumerable<vec3i>
{
    public enum RadiusType
    {
        World,
        Local,
        Voxels
    }


	/// <summary>Use the world-to-local matrix of this transform.</summary>
	public Transform transform;
	
	/// <summary>SVO which is being raycasted.</summary>
	public SparseVoxelOctree svo;
	
	/// <summary>World ray.</summary>
	public Ray worldRay;

	/// <summary>Ray length in world units, 0 = SVO is not hitted, +Infinity = max possible distance.</summary>
	public float worldRayLength;
	
	/// <summary>
	/// Depending on 'radiusType' parameter this is the radius 
	/// of the sphere in world space, local space or voxels space.
	/// </summary>
	public float radius;
	
	/// <summary>Defines the space of 'radius' parameter.</summary>
	public RadiusType radiusType;

	/// <summary>Enumarates solid voxels if true, enumarates empty voxels otherwise.</summary>
	public bool solidVoxels;


	public SvoVoxelsSphereCast(Transform transform, SparseVoxelOctree svo, Ray worldRay, float worldRayLength, float radius,
	                           RadiusType radiusType, bool solidVoxels)
	{
		this.transform = transform;
		this.svo = svo;
		this.worldRay = worldRay;
		this.worldRayLength = worldRayLength;
		this.radius = radius;
		this.radiusType = radiusType;
		this.solidVoxels = solidVoxels;
	}
	
	
	System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}
	
	public IEnumerator<vec3i> GetEnumerator()
	{
		// Voxels are either solid or non-solid
		bool solidVoxels = this.solidVoxels;

		// Transform world sphere+ray to voxel space
		// -----------------------------------------
		// Scales that converts between world units, local units and voxels
		float voxelsPerUnit = svo.VoxelsPerUnit;

		float localRadius = radius;
		float voxelsRadius = radius;

		switch (radiusType)
		{
		case RadiusType.World:
			Vector3 scale = transform.lossyScale;
			// Despite the name this is the largest scale factor, so a world radius maps to the
			// smallest local radius; for example, world radius 2 at scale (1,4,2) gives 0.5.
			float invMaxScale = Mathf.Max(scale.x, Mathf.Max(scale.y, scale.z));
			localRadius = radius / invMaxScale;
			voxelsRadius = localRadius * voxelsPerUnit;
			break;
		case RadiusType.Local:
			voxelsRadius = localRadius * voxelsPerUnit;
			break;
		case RadiusType.Voxels:
			localRadius = voxelsRadius / voxelsPerUnit;
			break;
		}
		
		Vector3 origin = transform.InverseTransformPoint(worldRay.origin);
		Vector3 direction = TransformUtils.InverseTransformDirectionRespectScale(transform, worldRay.direction);
		Ray localRay = new Ray(origin, direction);
		
		// World ray length = local raylength
		float localRayLength = worldRayLength;
		// An infinite length stays infinite; a finite one is measured again after the scale is
		// removed.
		if (!float.IsInfinity(worldRayLength))
		{
			localRayLength = (transform.InverseTransformPoint(worldRay.GetPoint(worldRayLength)) - origin).magnitude;
		}
		
		// Extend bounds by sphere radius to make the collision check easier
		
		// Bounds in local space (not voxels space)
		Bounds bounds = svo.Bounds;
		
		Vector3 boundsMin = bounds.min, boundsMax = bounds.max;
		// All faces are grown by the radius, so the ray test catches the sphere touching any
		// of them, on entry and on exit.
		boundsMin -= new Vector3(localRadius, localRadius, localRadius);
		boundsMax += new Vector3(localRadius, localRadius, localRadius);
		bounds.SetMinMax(boundsMin, boundsMax);
		
		// Check for collision
		FloatRange distRange;
		// A miss, or a first hit beyond the ray length, means no voxel can be reached.
		if (!PhysicsUtils.RaycastBounds(localRay, bounds, out distRange) ||
		    distRange.min > localRayLength)
		{
			// Sphere doesn't hit the svo bounds
			yield break;
		}

		// Keep range in ray bounds
		if (distRange.min < 0)
		{
			distRange.min = 0;
		}
		if (distRange.max > localRayLength)
		{
			distRange.max = localRayLength;
		}
		
		// 1) Traverse ray from entry to exit distances and calc voxels centers
		// 2) For each center choose voxels that lies on a sphere border at
		//    current traversal dir (there are 7 possible directions in total) and keep it in a list
		// 3) For each center find a closest point on the ray, use this point to find nearest voxels that
		//    lie on a sphere border (derived from center) and test them for collision.
		
		vec3i centerStart = SvoUtility.ToVoxelPosition(svo, localRay.GetPoint(distRange.min));
		vec3i centerEnd   = SvoUtility.ToVoxelPosition(svo, localRay.GetPoint(distRange.max));
		
		vec3i inc = new vec3i(SignOf(direction.x), SignOf(direction.y), SignOf(direction.z));
		
		float sqrVoxelsRadius = voxelsRadius * voxelsRadius;
		List<vec3i>[] sphereBorders = new List<vec3i>[]
		{
			new List<vec3i>(),
			new List<vec3i>(),
			new List<vec3i>(),
			new List<vec3i>(),
			new List<vec3i>(),
			new List<vec3i>(),
			new List<vec3i>(),
			new List<vec3i>(),
		};

		// Ray in voxel space, shifted half a voxel so integer coordinates are voxel centers and
		// dot products give distances along the ray.
		Ray voxelsRay = new Ray((localRay.origin - svo.Origin) * voxelsPerUnit - new Vector3(0.5f, 0.5f, 0.5f), localRay.direction);
		
		// Index bit i set means the center stepped on axis i; the delta is that step.
		vec3i[] maskDeltas = new vec3i[] {
			new vec3i(0, 0, 0),
			new vec3i(inc[0], 0, 0),
			new vec3i(0, inc[1], 0),
			new vec3i(inc[0], inc[1], 0),
			new vec3i(0, 0, inc[2]),
			new vec3i(inc[0], 0, inc[2]),
			new vec3i(0, inc[1], inc[2]),
			new vec3i(inc[0], inc[1], inc[2])
		};

		// Collisions maybe come in a non-sorted order, sort collisions by distance to get to nuts
		BetterList<Collision> collisions = new BetterList<Collision>();

		// Initial voxel is always a collision candidate, so needs a special processing
		// When we get inside the sphere all its voxels are added as collision candidates, so forget about them

		foreach (vec3i voxel in new VoxelsSphere(vec3i.zero, voxelsRadius))
		{
			// For all possible masks
			for (int mask = 7; mask > 0; mask--)
			{
				// Exclude from border list voxels that lie within sphere
				if (((Vector3)(voxel + maskDeltas[mask])).sqrMagnitude > sqrVoxelsRadius)
				{
					sphereBorders[mask].Add(voxel);
				}
			}

			// Traverse initial voxel
			vec3i v = centerStart + voxel;
			if (SvoUtility.Get(svo, v) == solidVoxels)
			{
				// Only exact initial collision point
				collisions.Add(new Collision(v, Vector3.Dot((Vector3)v - voxelsRay.origin, voxelsRay.direction)));
			}
		}

		// Sort from far to near
		collisions.Sort(delegate(Collision c1, Collision c2) { return c2.distance.CompareTo(c1.distance); });

		// Yeild sorted from far to near
		for (int i = collisions.Count - 1; i >= 0; i--)
		{
			yield return collisions[i].voxel;
		}

		collisions.Clear();

		vec3i lastCenter = centerStart;
		VoxelsLine centersLine = new VoxelsLine(centerStart, centerEnd);
		
		// Skip first center since we've already processed it as an initial voxel
		IEnumerator<vec3i> centersEnum = centersLine.GetEnumerator();
		// An empty line yields nothing more; otherwise this skips the start center, which is
		// already handled.
		if (!centersEnum.MoveNext())
		{
			yield break;
		}
		
		while (centersEnum.MoveNext())
		{
			// Base voxels to be processed at current center
			vec3i center = centersEnum.Current;
			
			// Calc change mask
			int mask = 0;
			// Bits mark which axes changed since the previous center.
			for (int i = 2; i >= 0; i--)
			{
				if (center[i] != lastCenter[i])
				{
					mask |= 1 << i;
				}
			}
			lastCenter = center;

			List<vec3i> borders = sphereBorders[mask];
			for (int i = borders.Count - 1; i >= 0; i--)
			{
				// Only voxels newly covered after the step are tested, so no voxel is reported
				// twice for consecutive centers.
				vec3i v = center + borders[i];
				if (SvoUtility.Get(svo, v) == solidVoxels)
				{
					collisions.Add(new Collision(v, GetCollisionDistance((Vector3)v, voxelsRay, sqrVoxelsRadius)));
				}
			}

			// No collisions found - fast method
			if (collisions.Count == 0)
			{
				continue;
			}

			// Sort from far to near
			collisions.Sort(delegate(Collision c1, Collision c2) { return c2.distance.CompareTo(c1.distance); });

			// Yeild sorted from far to near
			for (int i = collisions.Count - 1; i >= 0; i--)
			{
				yield return collisions[i].voxel;
			}

			collisions.Clear();
		}
	}

	int SignOf(float f)
	{
		return f != 0 ? (f > 0 ? 1 : -1) : 0;
	}

	/// <summary>Closest collision pos to a sphere defined by [voxel center, radius] on the ray.</summary>
	float GetCollisionDistance(Vector3 v, Ray ray, float sqrRadius)
	{
		Vector3 startToCenter = v - ray.origin;
		float d = Vector3.Dot(startToCenter, ray.direction);

		// Ray goes away from 'v'
		if (d < 0)
		{
			return 0;
		}
		
		float a = d * d;
		float b = startToCenter.sqrMagnitude - a;
		float c = sqrRadius - b;
		
		// If the ray passes farther than the radius from v, the projection point is used.
		return (c > 0) ? (d - Mathf.Sqrt(c)) : d;
	}
	
	struct Collision
	{
		public vec3i voxel;
		public float distance;
		
		public Collision(vec3i voxel, float distance)
		{
			this.voxel = voxel;
			this.distance = distance;
		}
	}	
}
