/*
 * Enumerates the voxel coordinates of a sparse voxel octree that lie on the boundary between solid
 * and empty space, on the solid side when solidSide is true and on the empty side otherwise.
 * GetEnumerator walks the requested chunks, or every chunk, and passes each chunk root with its
 * six face-neighbour chunks to IterateNode. IterateNode descends while the node or any neighbour
 * is mixed, handing down the matching neighbour children. At uniform nodes it builds a bitmask of
 * open faces, and IterateChilrenBorderCubes uses that mask to emit the face slabs through
 * IterateBlock. Results are produced lazily, so the octree is read while the enumeration runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class SvoBorderVoxels : IEnumerable<vec3i> {
	protected const int X_AXIS = 0;
	protected const int Y_AXIS = 1;
	protected const int Z_AXIS = 2;

	/// <summary>
	/// One bit per cube face. IterateNode ORs them into faceMask, and IterateChilrenBorderCubes
	/// tests them in the order -X, +X, -Y, +Y, -Z, +Z.
	/// </summary>
	private const byte FACEMASK_X_NEG = 1;
	private const byte FACEMASK_X_POS = 2;
	private const byte FACEMASK_Y_NEG = 4;
	private const byte FACEMASK_Y_POS = 8;
	private const byte FACEMASK_Z_NEG = 16;
	private const byte FACEMASK_Z_POS = 32;

	public SparseVoxelOctree svo;
	public bool solidSide;
	/// <summary>
	/// Chunk coordinates to scan. Null means every chunk of the octree, resolved when enumeration
	/// starts.
	/// </summary>
	public IEnumerable<vec3i> chunks;

	public SvoBorderVoxels(SparseVoxelOctree svo, bool solidSide) {
		this.svo = svo;
		this.solidSide = solidSide;
		chunks = null;
	}

	public SvoBorderVoxels(SparseVoxelOctree svo, bool solidSide, vec3i chunk) {
		this.svo = svo;
		this.solidSide = solidSide;
		chunks = new vec3i[] { chunk };
	}

	public SvoBorderVoxels(SparseVoxelOctree svo, bool solidSide, IEnumerable<vec3i> chunks) {
		this.svo = svo;
		this.solidSide = solidSide;
		this.chunks = chunks;
	}

	IEnumerator IEnumerable.GetEnumerator() {
		return GetEnumerator();
	}

	public IEnumerator<vec3i> GetEnumerator() {
		// MaxDepth is both the number of levels below a chunk root and the shift that maps a voxel
		// back to its chunk.
		var depth = svo.MaxDepth;
		var chunkCount = svo.ChunkCount;

		// get chunks
		IEnumerable<vec3i> chunks = this.chunks;
		if (chunks == null) {
			// Builds all chunk coordinates with x outermost and each axis counting down, e.g. a
			// 2x1x1 grid gives (1,0,0) then (0,0,0).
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
			// With depth 0 a chunk is a single voxel. On the solid side it is yielded when it is
			// full and any face neighbour is empty; on the empty side, when it is not full and any
			// neighbour is not empty.
			if (depth == 0) {
				if (svo.GetChunk(cx, cy, cz).IsFull == solidSide && (
					svo.GetChunk(cx - 1, cy, cz).IsEmpty == solidSide || svo.GetChunk(cx + 1, cy, cz).IsEmpty == solidSide ||
					svo.GetChunk(cx, cy - 1, cz).IsEmpty == solidSide || svo.GetChunk(cx, cy + 1, cz).IsEmpty == solidSide ||
					svo.GetChunk(cx, cy, cz - 1).IsEmpty == solidSide || svo.GetChunk(cx, cy, cz + 1).IsEmpty == solidSide
				)) {
					yield return new vec3i(cx, cy, cz);
				}
				continue;
			}
			// At the root call relDepth is depth - 1. A node at relDepth r spans 2^(r+1) voxels
			// per axis, so relDepth -1 marks a single voxel.
			var it = IterateNode(
				svo.GetChunk(cx, cy, cz),
				depth - 1,
				new vec3i(cx, cy, cz),
				svo.GetChunk(cx - 1, cy, cz),
				svo.GetChunk(cx + 1, cy, cz),
				svo.GetChunk(cx, cy - 1, cz),
				svo.GetChunk(cx, cy + 1, cz),
				svo.GetChunk(cx, cy, cz - 1),
				svo.GetChunk(cx, cy, cz + 1)
			);
			while (it.MoveNext()) {
				var voxel = it.Current;
				// Shifting right by depth turns a voxel coordinate back into its chunk coordinate.
				// A voxel outside the current chunk ends the whole enumeration, not only this
				// chunk.
				var voxelChunk = voxel >> depth;
				if (voxelChunk != chunk) {
					yield break;
				}
				yield return voxel;
			}
		}
	}

	/// <summary>
	/// Yields the border voxels inside node, given the six same-level nodes touching its faces. pos
	/// is the node's coordinate in units of its own size.
	/// </summary>
	private IEnumerator<vec3i> IterateNode(
		SparseVoxelOctree.NodeRef node, int relDepth, vec3i pos,
		SparseVoxelOctree.NodeRef leftNeighbour,  SparseVoxelOctree.NodeRef rightNeighbour,
		SparseVoxelOctree.NodeRef lowerNeighbour, SparseVoxelOctree.NodeRef upperNeighbour,
		SparseVoxelOctree.NodeRef backNeighbour,  SparseVoxelOctree.NodeRef frontNeighbour
	) {
		// if the node is completely open
		if (solidSide ? node.IsEmpty : node.IsFull) {
			yield break;
		}

		// if have children and any neighbours have children
		if (relDepth >= 0 && (
			node.IsMixed || leftNeighbour.IsMixed || rightNeighbour.IsMixed || lowerNeighbour.IsMixed || upperNeighbour.IsMixed || backNeighbour.IsMixed || frontNeighbour.IsMixed
		)) {
			var childrenRelDepth = relDepth - 1;
			// Child coordinates double the parent's and add 0 or 1 per axis: pos (3,1,0) gives p0
			// (6,2,0) and p1 (7,3,1).
			var p0 = new vec3i(pos.x << 1, pos.y << 1, pos.z << 1);
			var p1 = new vec3i(p0.x + 1, p0.y + 1, p0.z + 1);

			// left-lower-back
			var it = IterateNode(
				node.GetChild(0), childrenRelDepth, p0,
				leftNeighbour.GetChild(4),  node.GetChild(4),
				lowerNeighbour.GetChild(2), node.GetChild(2),
				backNeighbour.GetChild(1),  node.GetChild(1)
			);
			while (it.MoveNext()) {
				yield return it.Current;
			}
			// left-lower-front
			it = IterateNode(
				node.GetChild(1), childrenRelDepth, new vec3i(p0.x, p0.y, p1.z),
				leftNeighbour.GetChild(5),  node.GetChild(5),
				lowerNeighbour.GetChild(3), node.GetChild(3),
				node.GetChild(0),  frontNeighbour.GetChild(0)
			);
			while (it.MoveNext()) {
				yield return it.Current;
			}
			// left-upper-back
			it = IterateNode(
				node.GetChild(2), childrenRelDepth, new vec3i(p0.x, p1.y, p0.z),
				leftNeighbour.GetChild(6),  node.GetChild(6),
				node.GetChild(0), upperNeighbour.GetChild(0),
				backNeighbour.GetChild(3),  node.GetChild(3)
			);
			while (it.MoveNext()) {
				yield return it.Current;
			}
			// left-upper-front
			it = IterateNode(
				node.GetChild(3), childrenRelDepth, new vec3i(p0.x, p1.y, p1.z),
				leftNeighbour.GetChild(7),  node.GetChild(7),
				node.GetChild(1), upperNeighbour.GetChild(1),
				node.GetChild(2), frontNeighbour.GetChild(2)
			);
			while (it.MoveNext()) {
				yield return it.Current;
			}
			// right-lower-back
			it = IterateNode(
				node.GetChild(4), childrenRelDepth, new vec3i(p1.x, p0.y, p0.z),
				node.GetChild(0),  rightNeighbour.GetChild(0),
				lowerNeighbour.GetChild(6), node.GetChild(6),
				backNeighbour.GetChild(5),  node.GetChild(5)
			);
			while (it.MoveNext()) {
				yield return it.Current;
			}
			// right-lower-front
			it = IterateNode(
				node.GetChild(5), childrenRelDepth, new vec3i(p1.x, p0.y, p1.z),
				node.GetChild(1),  rightNeighbour.GetChild(1),
				lowerNeighbour.GetChild(7), node.GetChild(7),
				node.GetChild(4),  frontNeighbour.GetChild(4)
			);
			while (it.MoveNext()) {
				yield return it.Current;
			}
			// right-upper-back
			it = IterateNode(
				node.GetChild(6), childrenRelDepth, new vec3i(p1.x, p1.y, p0.z),
				node.GetChild(2),  rightNeighbour.GetChild(2),
				node.GetChild(4),  upperNeighbour.GetChild(4),
				backNeighbour.GetChild(7), node.GetChild(7)
			);
			while (it.MoveNext()) {
				yield return it.Current;
			}
			// right-upper-front
			it = IterateNode(
				node.GetChild(7), childrenRelDepth, p1,
				node.GetChild(3),  rightNeighbour.GetChild(3),
				node.GetChild(5),  upperNeighbour.GetChild(5),
				node.GetChild(6),  frontNeighbour.GetChild(6)
			);
			while (it.MoveNext()) {
				yield return it.Current;
			}
		} else {
			// Reached when relDepth is below 0 or none of the seven nodes is mixed. A face bit is
			// set when its neighbour is empty (solid side) or not empty (empty side).
			byte faceMask = 0;
			if (leftNeighbour.IsEmpty == solidSide) {
				faceMask |= FACEMASK_X_NEG;
			}
			if (rightNeighbour.IsEmpty == solidSide) {
				faceMask |= FACEMASK_X_POS;
			}
			if (lowerNeighbour.IsEmpty == solidSide) {
				faceMask |= FACEMASK_Y_NEG;
			}
			if (upperNeighbour.IsEmpty == solidSide) {
				faceMask |= FACEMASK_Y_POS;
			}
			if (backNeighbour.IsEmpty == solidSide) {
				faceMask |= FACEMASK_Z_NEG;
			}
			if (frontNeighbour.IsEmpty == solidSide) {
				faceMask |= FACEMASK_Z_POS;
			}
			if (faceMask != 0) {
				// A negative relDepth means pos is one voxel; otherwise the uniform node's flagged
				// face slabs are expanded.
				if (relDepth < 0) {
					yield return pos;
				} else {
					var it = IterateChilrenBorderCubes(relDepth, pos, faceMask);
					while (it.MoveNext()) {
						yield return it.Current;
					}
				}
			}
		}
	}

	/// <summary>
	/// Yields each voxel of the node's block that lies on a flagged face, each one once. length is
	/// 2^(relDepth+1), and the block spans pos*length to pos*length+length-1 inclusive. After each
	/// face the box shrinks past it, so shared edges and corners are not repeated. Example:
	/// relDepth 0, pos (1,0,0) and mask -X|+X give box (2,0,0)-(3,1,1). -X yields the 4 voxels at
	/// x=2 and min.x becomes 3; +X yields the 4 at x=3; then max.x 2 &lt; min.x 3 stops early.
	/// </summary>
	private IEnumerator<vec3i> IterateChilrenBorderCubes(int relDepth, vec3i pos, byte faceMask) {
		var length = 2 << relDepth;
		var min = new vec3i(pos.x * length, pos.y * length, pos.z * length);
		var max = new vec3i(min.x + length - 1, min.y + length - 1, min.z + length - 1);
		IEnumerator<vec3i> it;
		if ((faceMask & FACEMASK_X_NEG) != 0) {
			it = IterateBlock(min, new vec3i(min.x, max.y, max.z));
			while (it.MoveNext()) {
				yield return it.Current;
			}
			min.x++;
		}
		if ((faceMask & FACEMASK_X_POS) != 0) {
			it = IterateBlock(new vec3i(max.x, min.y, min.z), max);
			while (it.MoveNext()) {
				yield return it.Current;
			}
			max.x--;
            if (min.x > max.x) {
				yield break;
            }
		}
		if ((faceMask & FACEMASK_Y_NEG) != 0) {
			it = IterateBlock(min, new vec3i(max.x, min.y, max.z));
			while (it.MoveNext()) {
				yield return it.Current;
			}
			min.y++;
		}
		if ((faceMask & FACEMASK_Y_POS) != 0) {
			it = IterateBlock(new vec3i(min.x, max.y, min.z), max);
			while (it.MoveNext()) {
				yield return it.Current;
			}
			max.y--;
			if (min.y > max.y) {
				yield break;
			}
		}
		if ((faceMask & FACEMASK_Z_NEG) != 0) {
			it = IterateBlock(min, new vec3i(max.x, max.y, min.z));
			while (it.MoveNext()) {
				yield return it.Current;
			}
			min.z++;
		}
		if ((faceMask & FACEMASK_Z_POS) != 0) {
			it = IterateBlock(new vec3i(min.x, min.y, max.z), max);
			while (it.MoveNext()) {
				yield return it.Current;
			}
		}
	}

	/// <summary>
	/// Yields the inclusive box min..max with x outermost and z innermost, and nothing when any min
	/// component exceeds its max.
	/// </summary>
	private IEnumerator<vec3i> IterateBlock(vec3i min, vec3i max) {
		for (var x = min.x; x <= max.x; x++) {
			for (var y = min.y; y <= max.y; y++) {
				for (var z = min.z; z <= max.z; z++) {
					yield return new vec3i(x, y, z);
				}
			}
		}
	}
}
