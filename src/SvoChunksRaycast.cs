/*
 * Lazily enumerates the integer chunk coordinates that a world ray crosses. GetEnumerator moves
 * the ray into chunk-grid space, where svo.Origin maps to 0 and each chunk spans one unit, and
 * converts the length the same way. RaycastGrid then clips the ray against the box from 0 to
 * ChunkCount one axis at a time with GetMinMaxDist1D. It walks the cells in ray order with a 3D
 * DDA, yielding each one.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>Enumarates all the SVO chunks that hit with the provided world ray.</summary>
public class SvoChunksRaycast : IEnumerable<vec3i>
{
	/// <summary>Use the world-to-local matrix of this transform.</summary>
	public Transform transform;
	
	/// <summary>SVO which is being raycasted.</summary>
	public SparseVoxelOctree svo;

	/// <summary>World ray.</summary>
	public Ray worldRay;

	/// <summary>Max distance of the ray. 0 = SVO is not hitted, +Infinity = max possible distance.</summary>
	public float maxDist;


	public SvoChunksRaycast(Transform transform, SparseVoxelOctree svo, Ray worldRay, float maxDist)
	{
		this.transform = transform;
		this.svo = svo;
		this.worldRay = worldRay;
		this.maxDist = maxDist;
	}


	System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}

	public IEnumerator<vec3i> GetEnumerator()
	{
		// Scale to convert chunks to local units
		float unitScale = svo.VoxelsPerUnit / (1 << svo.MaxDepth);
		// Ray origin and direction in local space
		Vector3 localOrigin = transform.InverseTransformPoint(worldRay.origin);
		// Origin is subtracted before scaling so chunk (0,0,0) starts at svo.Origin.
		localOrigin -= svo.Origin;
		localOrigin *= unitScale;
		float localMaxDist = maxDist;
		// A non-positive length shrinks the ray to its origin and infinity is kept. Any other
		// length is remeasured through the transformed end point, because the transform and
		// unitScale change lengths.
		if (localMaxDist <= 0)
		{
			localMaxDist = 0;
		}
		else if (localMaxDist != float.PositiveInfinity)
		{
			Vector3 endPoint = transform.InverseTransformPoint(worldRay.GetPoint(localMaxDist));
			endPoint -= svo.Origin;
			endPoint *= unitScale;
			localMaxDist = (endPoint - localOrigin).magnitude;
		}
		Vector3 localDir = transform.InverseTransformVector(worldRay.direction).normalized;
		// Raycast all the chunks
		return RaycastGrid(localOrigin, localDir, localMaxDist);
	}

	/// <summary>
	/// Narrows [minDist, maxDist] to the part of the ray inside [worldMin, worldMax] on one axis
	/// and returns false when the ray can never reach that slab. For example, direction 0.5, start
	/// -2 and slab [0,4] give dmin 4 and dmax 12.
	/// </summary>
	bool GetMinMaxDist1D(float direction, float start, float end, float worldMin, float worldMax, ref float minDist, ref float maxDist, out int increment)
	{
		increment = 0;
		// A ray parallel to the slab stays inside it for its whole length if it starts inside, so
		// the distances stay unchanged. That axis never steps because its next distance is
		// infinite.
		if (direction == 0)
		{
			if (start < worldMin || start > worldMax)
			{
				// Ray cannot traverse the voxels grid
				return false;
			}
			increment = 1;
		}
		else
		{
			float invDir = 1f / direction;
			float dmin = (worldMin - start) * invDir;
			float dmax = (worldMax - start) * invDir;
			// Going negative, the ray meets worldMax first, so dmax is the entry distance and dmin
			// the exit.
			if (direction < 0)
			{
				if (start < worldMin)
				{
					// Ray cannot traverse the voxels grid
					return false;
				}
				if (dmax > minDist)
				{
					minDist = dmax;
				}
				if (dmin < maxDist)
				{
					maxDist = dmin;
				}
				increment = -1;
			}
			else
			{
				if (start > worldMax)
				{
					// Ray cannot traverse the voxels grid
					return false;
				}
				if (dmin > minDist)
				{
					minDist = dmin;
				}
				if (dmax < maxDist)
				{
					maxDist = dmax;
				}
				increment = 1;
			}
		}
		return true;
	}
	
	// http://www.cse.chalmers.se/edu/year/2010/course/TDA361/grid.pdf
	IEnumerator<vec3i> RaycastGrid(Vector3 origin, Vector3 direction, float maxDist)
	{
		// minDist starts at 0 so chunks behind the origin are never visited. maxDist2 starts at
		// the requested length and is narrowed per axis.
		float minDist = 0, maxDist2 = maxDist; // Distances from origin to chunks bounds
		Vector3 end = origin + maxDist * direction; // Max ray point
		vec3i chunkCount = svo.ChunkCount;

		int xInc, yInc, zInc; // Chunks step direction
		// X
		if (!GetMinMaxDist1D(direction.x, origin.x, end.x, 0, chunkCount.x, ref minDist, ref maxDist2, out xInc))
		{
			yield break;
		}
		// Y
		if (!GetMinMaxDist1D(direction.y, origin.y, end.y, 0, chunkCount.y, ref minDist, ref maxDist2, out yInc))
		{
			yield break;
		}
		// Z
		if (!GetMinMaxDist1D(direction.z, origin.z, end.z, 0, chunkCount.z, ref minDist, ref maxDist2, out zInc))
		{
			yield break;
		}
		// Check dists
		if (maxDist2 < minDist)
		{
			yield break;
		}
		
		Vector3 startPoint = origin + direction * minDist;
		Vector3 endPoint = origin + direction * maxDist2;
		
		// Truncate and clamp, so a point exactly on the upper face, e.g. x = chunkCount.x, falls
		// in the last chunk.
		int x = Mathf.Clamp((int)startPoint.x, 0, chunkCount.x - 1);
		int y = Mathf.Clamp((int)startPoint.y, 0, chunkCount.y - 1);
		int z = Mathf.Clamp((int)startPoint.z, 0, chunkCount.z - 1);

		// End indices lie one step past the last chunk. For example, entering at x 0 and exiting
		// at x 2.5 with xInc 1 gives xEnd 3.
		int xEnd = Mathf.Clamp((int)endPoint.x, 0, chunkCount.x - 1) + xInc;
		int yEnd = Mathf.Clamp((int)endPoint.y, 0, chunkCount.y - 1) + yInc;
		int zEnd = Mathf.Clamp((int)endPoint.z, 0, chunkCount.z - 1) + zInc;

		// The next boundary is x + 1 when moving up and x when moving down.
		float nextX = (direction.x >= 0) ? x + 1 : x;
		float nextY = (direction.y >= 0) ? y + 1 : y;
		float nextZ = (direction.z >= 0) ? z + 1 : z;
		
		float nextDistX = (direction.x != 0) ? (nextX - origin.x) / direction.x : float.PositiveInfinity;
		float nextDistY = (direction.y != 0) ? (nextY - origin.y) / direction.y : float.PositiveInfinity;
		float nextDistZ = (direction.z != 0) ? (nextZ - origin.z) / direction.z : float.PositiveInfinity;
		
		// Distance along the ray needed to cross one whole chunk on that axis.
		float XStep = (direction.x != 0) ? Mathf.Abs(1f / direction.x) : float.PositiveInfinity;
		float YStep = (direction.y != 0) ? Mathf.Abs(1f / direction.y) : float.PositiveInfinity;
		float ZStep = (direction.z != 0) ? Mathf.Abs(1f / direction.z) : float.PositiveInfinity;
		
		// The current chunk is yielded before stepping, so the entry chunk is always returned. The
		// loop stops once any axis reaches its end index.
		do
		{
			yield return new vec3i(x, y, z);

			// Tied axes all step together, moving diagonally through an edge or a corner.
			float nextDist = Mathf.Min(nextDistX, nextDistY, nextDistZ);
			
			if (nextDist == nextDistX)
			{
				x += xInc;
				nextDistX += XStep;
			}
			
			if (nextDist == nextDistY)
			{
				y += yInc;
				nextDistY += YStep;
			}
			
			if (nextDist == nextDistZ)
			{
				z += zInc;
				nextDistZ += ZStep;
			}
		}
		while (x != xEnd && y != yEnd && z != zEnd);
	}
}
