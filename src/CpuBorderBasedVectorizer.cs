/*
 * Walks a sparse voxel octree chunk by chunk and builds a surface mesh from quads placed wherever
 * an empty region touches a filled one. The base class recurses from each chunk root together with
 * its six neighbouring nodes. Nodes that are neither empty nor full are split into eight children,
 * and each child is paired with the right sibling or neighbour-child on every side. The concrete
 * class writes each quad into the vertex and triangle buffers in integer units of the stopDepth
 * grid, merging shared corners and repeated faces. It then scales and offsets all vertices into
 * world space. Its lookup sets are cleared before and after every pass.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public abstract class AbstractBorderBasedSvoVectorizer : SvoVectorizer {
	public int maxDepth = 16;
	[Range(0.0f, 1.0f)]
	public float minFillRate = 0.01f;

	protected int stopDepth;

	protected const int X_AXIS = 0;
	protected const int Y_AXIS = 1;
	protected const int Z_AXIS = 2;

	protected void RefreshStopDepth() {
		// Caps recursion: above stopDepth only completely full or empty nodes stop descent, while
		// at stopDepth the fill rate is compared to minFillRate instead.
		stopDepth = Mathf.Min(maxDepth, Svo.MaxDepth);
	}
	protected override void GenerateBuffersForWholeSvo() {
		RefreshStopDepth();

		System.GC.Collect();

		SparseVoxelOctree svo = this.Svo;

		vec3i chunkCount = svo.ChunkCount;
		
		int garbageCount = 0;
		for (int x = 0; x < chunkCount.x; x++) {
			for (int y = 0; y < chunkCount.y; y++) {
				for (int z = 0; z < chunkCount.z; z++) {
					// Forces a collection after every 50 chunks, and once more at the end if any
					// chunk ran since the last one.
					if (garbageCount >= 50) {
						System.GC.Collect();
						garbageCount = 0;
					}

					DoChunk(svo, x, y, z);

					garbageCount++;
				}
			}
		}

		if (garbageCount > 0) {
			System.GC.Collect();
		}
	}
	protected override void GenerateBuffersForChunk(vec3i chunkPos) {
		RefreshStopDepth();
		System.GC.Collect();

		DoChunk(Svo, chunkPos.x, chunkPos.y, chunkPos.z);
	}
	void DoChunk(SparseVoxelOctree svo, int x, int y, int z) {
		// A chunk root is visited at depth 0 with the chunk coordinates as its position, so child
		// positions are built by doubling from there.
		DoBorderCubes(
			svo.GetChunk(x, y, z),
				0, new vec3i(x, y, z),
					svo.GetChunk(x - 1, y, z), svo.GetChunk(x + 1, y, z), // X
					svo.GetChunk(x, y - 1, z), svo.GetChunk(x, y + 1, z), // Y
					svo.GetChunk(x, y, z - 1), svo.GetChunk(x, y, z + 1)  // Z
		);
	}
	protected float GetFillRateAt(int depth, int x, int y, int z) {
		return Svo.GetNodeAt(depth, x, y, z).FillRate;
	}
	protected bool IsFull(SparseVoxelOctree.NodeRef node, int depth) {
		if (node.IsEmpty) return false;
		// Example: with stopDepth 3 and minFillRate 0.01, a node with fill rate 0.5 is not full at
		// depth 2 and gets split, but counts as full at depth 3.
		return (depth < stopDepth) ? node.IsFull : node.FillRate >= minFillRate;
	}
	protected bool IsFull(float fillRate, int depth) {
		if (fillRate <= 0f) return false;
		return (depth < stopDepth) ? (fillRate >= 1f) : (fillRate >= minFillRate);
	}
	protected bool IsEmpty(SparseVoxelOctree.NodeRef node, int depth) {
		if (node.IsEmpty) {
			return true;
		} else {
			// At or below stopDepth this is the exact complement of IsFull for a node that is not
			// marked empty, so every node there is classified and recursion ends.
			return depth >= stopDepth && node.FillRate < minFillRate;
		}
	}

	void DoBorderCubes(SparseVoxelOctree.NodeRef node, int depth, vec3i pos,
		SparseVoxelOctree.NodeRef leftNeighbour, SparseVoxelOctree.NodeRef rightNeighbour,
		SparseVoxelOctree.NodeRef lowerNeighbour, SparseVoxelOctree.NodeRef upperNeighbour,
		SparseVoxelOctree.NodeRef backNeighbour, SparseVoxelOctree.NodeRef frontNeighbour
	) {
		// A face is emitted only where one side is empty and the other full at the same depth;
		// mixed nodes recurse. The empty-side and full-side branches may both reach one face.
		if (IsEmpty(node, depth)) {
			// Lower-side neighbours share the plane at pos, while upper-side neighbours share the
			// plane one step up that axis; the flag tells which way the quad faces.
			if (IsFull(leftNeighbour, depth)) DoCubesOnBorder(depth, X_AXIS, pos, true);
			if (IsFull(rightNeighbour, depth)) DoCubesOnBorder(depth, X_AXIS, new vec3i(pos.x+1, pos.y, pos.z  ), false);
			if (IsFull(lowerNeighbour, depth)) DoCubesOnBorder(depth, Y_AXIS, pos, true);
			if (IsFull(upperNeighbour, depth)) DoCubesOnBorder(depth, Y_AXIS, new vec3i(pos.x  , pos.y+1, pos.z  ), false);
			if (IsFull(backNeighbour, depth)) DoCubesOnBorder(depth, Z_AXIS, pos, true);
			if (IsFull(frontNeighbour, depth)) DoCubesOnBorder(depth, Z_AXIS, new vec3i(pos.x  , pos.y  , pos.z+1), false);

		} else if (IsFull(node, depth)) {
			// Same planes as the empty case, with each facing flag reversed so the quad faces away
			// from the full node.
			if (IsEmpty(leftNeighbour, depth)) DoCubesOnBorder(depth, X_AXIS, pos, false);
			if (IsEmpty(rightNeighbour, depth)) DoCubesOnBorder(depth, X_AXIS, new vec3i(pos.x+1, pos.y, pos.z  ), true);
			if (IsEmpty(lowerNeighbour, depth)) DoCubesOnBorder(depth, Y_AXIS, pos, false);
			if (IsEmpty(upperNeighbour, depth)) DoCubesOnBorder(depth, Y_AXIS, new vec3i(pos.x  , pos.y+1, pos.z  ), true);
			if (IsEmpty(backNeighbour, depth)) DoCubesOnBorder(depth, Z_AXIS, pos, false);
			if (IsEmpty(frontNeighbour, depth)) DoCubesOnBorder(depth, Z_AXIS, new vec3i(pos.x  , pos.y  , pos.z+1), true);

		} else {
			int childDepth = depth+1;
			// Example: pos (1,0,2) gives base (2,0,4) and tip (3,1,5) at the next depth.
			vec3i base_ = new vec3i(pos.x<<1, pos.y<<1, pos.z<<1);
			vec3i tip = new vec3i(base_.x|1, base_.y|1, base_.z|1);

			// Child index bits are 4 for +x, 2 for +y and 1 for +z. Across an inner boundary the
			// neighbour is a sibling; across an outer one it is the mirrored child of the
			// neighbour node, such as leftNeighbour child 4 for child 0.
			DoBorderCubes(node.GetChild(0), childDepth, base_,
				leftNeighbour.GetChild(4), node.GetChild(4),
				lowerNeighbour.GetChild(2), node.GetChild(2),
				backNeighbour.GetChild(1), node.GetChild(1));

			DoBorderCubes(node.GetChild(1), childDepth, new vec3i(base_.x, base_.y, tip.z),
				leftNeighbour.GetChild(5), node.GetChild(5),
				lowerNeighbour.GetChild(3), node.GetChild(3),
				node.GetChild(0), frontNeighbour.GetChild(0));

			DoBorderCubes(node.GetChild(2), childDepth, new vec3i(base_.x, tip.y, base_.z),
				leftNeighbour.GetChild(6), node.GetChild(6),
				node.GetChild(0), upperNeighbour.GetChild(0),
				backNeighbour.GetChild(3), node.GetChild(3));

			DoBorderCubes(node.GetChild(3), childDepth, new vec3i(base_.x, tip.y, tip.z),
				leftNeighbour.GetChild(7), node.GetChild(7),
				node.GetChild(1), upperNeighbour.GetChild(1),
				node.GetChild(2), frontNeighbour.GetChild(2));

			DoBorderCubes(node.GetChild(4), childDepth, new vec3i(tip.x, base_.y, base_.z),
				node.GetChild(0), rightNeighbour.GetChild(0),
				lowerNeighbour.GetChild(6), node.GetChild(6),
				backNeighbour.GetChild(5), node.GetChild(5));

			DoBorderCubes(node.GetChild(5), childDepth, new vec3i(tip.x, base_.y, tip.z),
				node.GetChild(1), rightNeighbour.GetChild(1),
				lowerNeighbour.GetChild(7), node.GetChild(7),
				node.GetChild(4), frontNeighbour.GetChild(4));

			DoBorderCubes(node.GetChild(6), childDepth, new vec3i(tip.x, tip.y, base_.z),
				node.GetChild(2), rightNeighbour.GetChild(2),
				node.GetChild(4), upperNeighbour.GetChild(4),
				backNeighbour.GetChild(7), node.GetChild(7));

			DoBorderCubes(node.GetChild(7), childDepth, tip,
				node.GetChild(3), rightNeighbour.GetChild(3),
				node.GetChild(5), upperNeighbour.GetChild(5),
				node.GetChild(6), frontNeighbour.GetChild(6));
		}
	}

	/// <summary>
	/// Receives the depth, the axis normal to the quad, the quad's lowest corner at that depth and
	/// whether the quad faces the positive direction.
	/// </summary>
	protected abstract void DoCubesOnBorder(int depth, int dimension, vec3i pos, bool towardPositive);

}


public class CheapSvoVectorizer : AbstractBorderBasedSvoVectorizer {

	/// <summary>
	/// Keys are depth, axis and corner, so a face reached from both of its sides is matched.
	/// </summary>
	HashSet<Face> doneFaces = new HashSet<Face>();
	/// <summary>
	/// Maps integer corners on the stopDepth grid to vertex indices, so neighbouring quads share
	/// vertices.
	/// </summary>
	Dictionary<vec3i, int> vertexIndices = new Dictionary<vec3i, int>();

	protected override void GenerateBuffersForWholeSvo() {
		doneFaces.Clear();
		vertexIndices.Clear();

		base.GenerateBuffersForWholeSvo();

		// Faces are built in stopDepth grid units, so this must run only after every face has been
		// added.
		TransformVertices();

		doneFaces.Clear();
		vertexIndices.Clear();
	}

	protected override void GenerateBuffersForChunk(vec3i chunkPos) {
		doneFaces.Clear();
		vertexIndices.Clear();

		base.GenerateBuffersForChunk(chunkPos);

		TransformVertices();

		doneFaces.Clear();
		vertexIndices.Clear();
	}
	void TransformVertices() {
		SparseVoxelOctree svo = this.Svo;
		float scale = 1f / svo.VoxelsPerUnit;
		Vector3 origin = svo.Origin;
		for (int i = this.vertices.size-1; i >= 0; i--) {
			this.vertices[i] = origin + scale * (this.vertices[i]);
		}
	}

	protected override void DoCubesOnBorder(int depth, int dimension, vec3i pos, bool towardPositive) {
		// A face reached from both of its sides is emitted once.
		if (!doneFaces.Add(new Face(depth, dimension, pos))) return;
		// Example: with stopDepth 4, depth 2 and pos 3 on an axis, k is 2 and the quad spans 12 to
		// 16 on that axis.
		int k = (stopDepth - depth);
		int scale = 1 << k;

		// Cyclic choice: axis 0 gives 1 and 2, axis 1 gives 2 and 0, and axis 2 gives 0 and 1.
		int w1 = (dimension + 1) % 3; // first dimension other than "dimension"
		int w2 = (dimension + 2) % 3; // second dimension other than "dimension"

		int w1from = pos[w1] << k;
		int w1to = w1from + scale;

		int w2from = pos[w2] << k;
		int w2to = w2from + scale;

		vec3i v00 = new vec3i(), v01 = new vec3i(), v10 = new vec3i(), v11 = new vec3i(); v00[dimension] = v01[dimension] = v10[dimension] = v11[dimension] = (pos[dimension] << k);
		v00[w1] = v01[w1] = w1from;
		v00[w2] = v10[w2] = w2from;
		v01[w2] = v11[w2] = w2to;
		v10[w1] = v11[w1] = w1to;

		var p00 = this.GetVertexIndex(v00);
		var p01 = this.GetVertexIndex(v01);
		var p10 = this.GetVertexIndex(v10);
		var p11 = this.GetVertexIndex(v11);

		// The two branches list the same two triangles in reverse vertex order, which flips the
		// side they face.
		if (towardPositive) {
			this.triangles.Add(p11);
			this.triangles.Add(p01);
			this.triangles.Add(p00);
			this.triangles.Add(p10);
			this.triangles.Add(p11);
			this.triangles.Add(p00);

		} else {
			this.triangles.Add(p00);
			this.triangles.Add(p01);
			this.triangles.Add(p11);
			this.triangles.Add(p00);
			this.triangles.Add(p11);
			this.triangles.Add(p10);
		}
	}

	/// <summary>
	/// A new index equals the buffer size before the add, so it points at the vertex just appended.
	/// </summary>
	int GetVertexIndex(vec3i pos) {
		int ret;
		if (!vertexIndices.TryGetValue(pos, out ret)) {
			ret = this.vertices.size;
			this.vertices.Add(new Vector3(pos.x, pos.y, pos.z));
			vertexIndices.Add(pos, ret);
		}
		return ret;
	}
	/// <summary>
	/// Depth is stored as a short and the axis as a byte, so both values are truncated on
	/// construction.
	/// </summary>
	struct Face {
		public short depth;
		public byte dimension;
		public vec3i pos;

		public Face(int depth, int dimension, vec3i pos) {
			this.depth = (short)depth;
			this.dimension = (byte)dimension;
			this.pos = pos;
		}
	}

}
