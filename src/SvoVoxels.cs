/*
 * Enumerates every solid voxel of a sparse voxel octree, or every empty one when solidVoxels is
 * false, chunk by chunk. GetEnumerator resolves the chunk list (all chunks, counted down from the
 * top, when chunks is null) and recurses from each chunk root through IterateNode. Uniform nodes
 * of the wanted kind expand into their full voxel block. Mixed nodes recurse into their eight
 * children in index order 0 to 7, and nodes of the other kind are skipped.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class SvoVoxels : IEnumerable<vec3i> {
	public SparseVoxelOctree svo;
	public bool solidVoxels;
	public IEnumerable<vec3i> chunks;

	public SvoVoxels(SparseVoxelOctree svo, bool solidVoxels) {
		this.svo = svo;
		this.solidVoxels = solidVoxels;
		chunks = null;
	}

	public SvoVoxels(SparseVoxelOctree svo, bool solidVoxels, vec3i chunk) {
		this.svo = svo;
		this.solidVoxels = solidVoxels;
		chunks = new vec3i[] { chunk };
	}

	public SvoVoxels(SparseVoxelOctree svo, bool solidSide, IEnumerable<vec3i> chunks) {
		this.svo = svo;
		solidVoxels = solidSide;
		this.chunks = chunks;
	}

	IEnumerator IEnumerable.GetEnumerator() {
		return GetEnumerator();
	}

	public IEnumerator<vec3i> GetEnumerator() {
		var depth = svo.MaxDepth;
		var chunkCount = svo.ChunkCount;

		// get chunks
		IEnumerable<vec3i> chunks = this.chunks;
		if (chunks == null) {
			var tmpChunks = new List<vec3i>(chunkCount.x * chunkCount.y * chunkCount.z);
			for (var x = chunkCount.x - 1; x >= 0; x--) {
				for (var y = chunkCount.y - 1; y >= 0; y--) {
					for (var z = chunkCount.z - 1; z >= 0; z--) {
						tmpChunks.Add(new vec3i(x, y, z));
					}
				}
			}
			chunks = tmpChunks;
		}

		// iterate chunks
		foreach (var chunk in chunks) {
			var cx = chunk.x;
			var cy = chunk.y;
			var cz = chunk.z;
			// With depth 0 each chunk is one voxel, yielded when its IsFull matches solidVoxels.
			if (depth == 0) {
				if (svo.GetChunk(cx, cy, cz).IsFull == solidVoxels) {
					yield return new vec3i(cx, cy, cz);
				}
				continue;
			}
			var it = IterateNode(
				svo.GetChunk(cx, cy, cz),
				depth - 1,
				new vec3i(cx, cy, cz)
			);
			while (it.MoveNext()) {
				var voxel = it.Current;
				// voxel >> depth is the voxel's chunk. A voxel outside the current chunk ends the
				// whole enumeration.
				var voxelChunk = voxel >> depth;
				if (voxelChunk != chunk) {
					yield break;
				}
				yield return voxel;
			}
		}
	}

	private IEnumerator<vec3i> IterateNode(SparseVoxelOctree.NodeRef node, int relDepth, vec3i pos) {
		if (solidVoxels ? node.IsEmpty : node.IsFull) {
			yield break;
		}

		// A relDepth below 0 means node is a single voxel at pos.
		if (relDepth < 0) {
			yield return pos;
			yield break;
		}

		// if the node doesn't have children, yield result
		if (!node.IsMixed) {
			// The pre-increment makes relDepth the node's size exponent. Example: at relDepth 1,
			// pos (1,0,0) becomes the block x 4..7, y 0..3, z 0..3 with max exclusive, 64 voxels.
			var length = 1 << ++relDepth;
			var min = new vec3i(pos.x << relDepth, pos.y << relDepth, pos.z << relDepth);
			var max = new vec3i(min.x + length, min.y + length, min.z + length);
			for (var x = min.x; x < max.x; x++) {
				for (var y = min.y; y < max.y; y++) {
					for (var z = min.z; z < max.z; z++) {
						yield return new vec3i(x, y, z);
					}
				}
			}
			yield break;
		}

		// children
		var childrenRelDepth = relDepth - 1;
		// Child index bits are x (4), y (2) and z (1). Each child's coordinate is pos doubled plus
		// those bits, e.g. child 5 of pos (1,0,0) is (3,0,1).
		var p0 = new vec3i(pos.x << 1, pos.y << 1, pos.z << 1);
		var p1 = new vec3i(p0.x + 1, p0.y + 1, p0.z + 1);

		// left-lower-back
		var it = IterateNode(node.GetChild(0), childrenRelDepth, p0);
		while (it.MoveNext()) {
			yield return it.Current;
		}
		// left-lower-front
		it = IterateNode(node.GetChild(1), childrenRelDepth, new vec3i(p0.x, p0.y, p1.z));
		while (it.MoveNext()) {
			yield return it.Current;
		}
		// left-upper-back
		it = IterateNode(node.GetChild(2), childrenRelDepth, new vec3i(p0.x, p1.y, p0.z));
		while (it.MoveNext()) {
			yield return it.Current;
		}
		// left-upper-front
		it = IterateNode(node.GetChild(3), childrenRelDepth, new vec3i(p0.x, p1.y, p1.z));
		while (it.MoveNext()) {
			yield return it.Current;
		}
		// right-lower-back
		it = IterateNode(node.GetChild(4), childrenRelDepth, new vec3i(p1.x, p0.y, p0.z));
		while (it.MoveNext()) {
			yield return it.Current;
		}
		// right-lower-front
		it = IterateNode(node.GetChild(5), childrenRelDepth, new vec3i(p1.x, p0.y, p1.z));
		while (it.MoveNext()) {
			yield return it.Current;
		}
		// right-upper-back
		it = IterateNode(node.GetChild(6), childrenRelDepth, new vec3i(p1.x, p1.y, p0.z));
		while (it.MoveNext()) {
			yield return it.Current;
		}
		// right-upper-front
		it = IterateNode(node.GetChild(7), childrenRelDepth, p1);
		while (it.MoveNext()) {
			yield return it.Current;
		}
	}
}
