using UnityEngine;
using System.Collections.Generic;

/// <summary>Enumerates all the voxels which are intersected by a world space ray.</summary>
public class SvoVoxelsRaycast: IEnumerable<vec3i>
{
	/// <summary>Use the world-to-local matrix of this transform.</summary>
	public Transform transform;

	/// <summary>SVO which is being raycasted.</summary>
	public SparseVoxelOctree svo;

	/// <summary>World ray.</summary>
	public Ray worldRay;

	/// <summary>Max distance of the ray. 0 = SVO is not hitted, +Infinity = max possible distance.</summary>
	public float worldRayLength;

	/// <summary>Depth to perform raycast at. If depth is greater than max depth it'll be clamped.</summary>
	public int depth;



	public SvoVoxelsRaycast(Transform transform, SparseVoxelOctree svo, Ray worldRay, float worldRayLength, int depth)
	{
		this.transform = transform;
		this.svo = svo;
		this.worldRay = worldRay;
		this.worldRayLength = worldRayLength;
		this.depth = depth;
	}


	System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}

	public IEnumerator<vec3i> GetEnumerator()
	{
		SvoChunksRaycast chunksRaycast = new SvoChunksRaycast(transform, svo, worldRay, worldRayLength);
		// Depth 0 yields the chunk positions themselves; depth d yields voxel indices at d levels
		// below a chunk.
		int depth = Mathf.Clamp(this.depth, 0, svo.MaxDepth);

		if (depth > 0)
		{
			// Ray origin and direction in voxels space
			Matrix4x4 worldToVoxels = SvoUtility.GetWorldToVoxelsSpaceTransformMatrix(svo, transform);
			Vector3 rayOrigin = TransformUtils.TransformPoint(worldToVoxels, worldRay.origin);
			float maxDist = worldRayLength;
			if (maxDist <= 0)
			{
				maxDist = 0;
			}
			else if (maxDist != float.PositiveInfinity)
			{
				Vector3 endPoint = TransformUtils.TransformPoint(worldToVoxels, worldRay.GetPoint(maxDist));
				maxDist = (endPoint - rayOrigin).magnitude;
			}
			// Shift by half a voxel so the voxel-space origin lines up with the chunk min/max
			// corners used below, where chunk c spans c*chunkLength to (c+1)*chunkLength.
			rayOrigin += new Vector3(0.5f, 0.5f, 0.5f);
			Vector3 rayDir = transform.InverseTransformVector(worldRay.direction).normalized;
			SharedParams sp = new SharedParams(rayOrigin, rayDir);
			
			// Traverse each chunk
			float chunkLength = 1 << svo.MaxDepth;
			Vector3 chunkExtents = new Vector3(0.5f * chunkLength, 0.5f * chunkLength, 0.5f * chunkLength);
			foreach (vec3i chunkPos in chunksRaycast)
			{
				SparseVoxelOctree.NodeRef chunk = svo.GetChunk(chunkPos.x, chunkPos.y, chunkPos.z);
				
				if (chunk.IsEmpty)
				{
					continue;
				}
	
				Vector3 min = new Vector3(chunkPos.x * chunkLength, chunkPos.y * chunkLength, chunkPos.z * chunkLength);
				Vector3 max = new Vector3(min.x + chunkLength, min.y + chunkLength, min.z + chunkLength);
				float enterDist, exitDist;
				sp.GetEnterAndExitDistances(min, max, out enterDist, out exitDist);
				// Clip the exit to the ray length so that traversal stops at the end of the ray.
				exitDist = Mathf.Min(maxDist, exitDist);
				
				// The chunk itself is level 0, so its children are depth - 1 levels above the
				// target.
				IEnumerator<vec3i> traversal = TraverseNode(chunk, depth - 1, chunkPos, min + chunkExtents, chunkExtents,
				                                            enterDist, exitDist, sp);
				while (traversal.MoveNext())
				{
					yield return traversal.Current;
				}
			}
		}
		else
		{
			foreach (vec3i chunkPos in chunksRaycast)
			{
				// At depth 0 only non-empty chunks are reported.
				if (svo.GetChunk(chunkPos.x, chunkPos.y, chunkPos.z).IsNotEmpty)
				{
					yield return chunkPos;
				}
			}
		}
	}

	// http://www.cse.chalmers.se/edu/year/2010/course/TDA361/grid.pdf
	// http://www.xnawiki.com/index.php?title=Voxel_traversal
	// http://web.archive.org/web/20060715224120/www.devmaster.net/wiki/Fast_voxel_traversal_algorithm
	/// <summary>Enumerates the voxels of a node that intersect with the ray.</summary>
	/// <param name="relDepth">Depth relative to the current node.</param>
	/// <param name="pos">Voxel position at current depth level (0).</param>
	/// <param name="center">World center of the node.</param>
	/// <param name="extents">World extents of the node, assume a box has symmetric extents.</param>
	/// <param name="enterDist">Distance at which origin entered the voxel.</param>
	/// <param name="exitDist">Distance at which origin exited the voxel.</param>
	IEnumerator<vec3i> TraverseNode(SparseVoxelOctree.NodeRef node, int relDepth, vec3i pos, Vector3 center, Vector3 extents,
	                                float enterDist, float exitDist, SharedParams sp)
	{
		// 'enterPoint' maybe outside of 'node' bounds
		Vector3 enterPoint = sp.origin + sp.direction * enterDist;
		
		// Dist to next X, Y, Z border
		float nextDistX = (center.x - sp.origin.x) * sp.invDirection.x;
		float nextDistY = (center.y - sp.origin.y) * sp.invDirection.y;
		float nextDistZ = (center.z - sp.origin.z) * sp.invDirection.z;
		
		// Don't change on axis with no direction
		if (nextDistX < enterDist) nextDistX = float.PositiveInfinity;
		if (nextDistY < enterDist) nextDistY = float.PositiveInfinity;
		if (nextDistZ < enterDist) nextDistZ = float.PositiveInfinity;
		
		// Start voxel in relative space (0 .. 1)
		// * 1 = + position (upper step)
		// * 0 = - position (bottom step)
		int x = (enterPoint.x >= center.x) ? 1 : 0;
		int y = (enterPoint.y >= center.y) ? 1 : 0;
		int z = (enterPoint.z >= center.z) ? 1 : 0;
		
		Vector3 halfExtents = 0.5f * extents;
		
		float dist = enterDist;
		do
		{
			float nextDist = Mathf.Min(nextDistX, nextDistY, nextDistZ, exitDist);
			// Guards against float error making the distances go backwards.
			if (nextDist < enterDist)
			{
				Debug.LogWarning("nextDist < enterDist");
				break;
			}
			
			// Voxel position and center
			vec3i childPos = new vec3i((pos.x << 1) + x, (pos.y << 1) + y, (pos.z << 1) + z);
			Vector3 childCenter = center;
			if (x > 0)
			{
				childCenter.x += halfExtents.x;
			}
			else
			{
				childCenter.x -= halfExtents.x;
			}
			if (y > 0)
			{
				childCenter.y += halfExtents.y;
			}
			else
			{
				childCenter.y -= halfExtents.y;
			}
			if (z > 0)
			{
				childCenter.z += halfExtents.z;
			}
			else
			{
				childCenter.z -= halfExtents.z;
			}

			// Go to voxel
			SparseVoxelOctree.NodeRef childNode = node.GetChild(x > 0, y > 0, z > 0);
			if (childNode.IsNotEmpty)
			{
				if (relDepth <= 0)
				{
					yield return childPos;
				}
				else
				{
					// The child's ray interval is the part of this node's interval spent in that
					// octant.
					IEnumerator<vec3i> traversal = TraverseNode(childNode, relDepth - 1, childPos, childCenter, halfExtents,
					                                            dist, nextDist, sp);
					while (traversal.MoveNext())
					{
						yield return traversal.Current;
					}
				}
			}
			
			// Go to next voxel
			if (nextDist == nextDistX)
			{
				x += sp.increment.x;
				// Only one center plane per axis, so that axis is never crossed again in this
				// node.
				nextDistX = float.PositiveInfinity; // Last voxel along X
			}
			if (nextDist == nextDistY)
			{
				y += sp.increment.y;
				nextDistY = float.PositiveInfinity;
			}
			if (nextDist == nextDistZ)
			{
				z += sp.increment.z;
				nextDistZ = float.PositiveInfinity;
			}
			
			dist = nextDist;
		}
		while (dist < exitDist);
	}

	/// <summary>Shared parameters within TraverseNode recursive calls.</summary>
	class SharedParams
	{
		public Vector3 origin;
		public Vector3 direction;
		public Vector3 invDirection;
		public vec3i increment; // Direction in voxels: 0, -1 or 1
		/// <summary>
		/// Index just past the two octants in the step direction.
		/// </summary>
		public vec3i end; // End voxel index: -1 or 2

		public SharedParams(Vector3 origin, Vector3 direction)
		{
			this.origin = origin;
			this.direction = direction;
			invDirection = new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);
			increment = new vec3i(0, 0, 0);
			end = new vec3i(2, 2, 2);
			// Axes with zero direction keep an infinite inverse and increment 0.
			for (int i = 2; i >= 0; i--)
			{
				if (direction[i] != 0)
				{
					invDirection[i] = 1.0f / direction[i];
					if (direction[i] > 0)
					{
						increment[i] = 1;
					}
					else
					{
						increment[i] = -1;
						end[i] = -1;
					}
				}
			}
		}

		/// <summary>
		/// Slab entry and exit distances of the ray against an axis-aligned box; axes with no
		/// direction don't limit them. Entry is at least 0.
		/// </summary>
		public void GetEnterAndExitDistances(Vector3 min, Vector3 max, out float enterDist, out float exitDist)
		{
			enterDist = 0;
			exitDist = float.PositiveInfinity;

			for (int i = 2; i >= 0; i--)
			{
				if (increment[i] != 0)
				{
					float tMin = (min[i] - origin[i]) * invDirection[i];
					float tMax = (max[i] - origin[i]) * invDirection[i];
					// When moving backward the max face is reached first.
					if (increment[i] < 0)
					{
						float tmp = tMax;
						tMax = tMin;
						tMin = tmp;
					}
					if (tMin > enterDist)
					{
						enterDist = tMin;
					}
					if (tMax < exitDist)
					{
						exitDist = tMax;
					}
				}
			}
		}
	}
}
