/*
 * Save system that stores the octree in its own binary form, creating a fresh octree instance on
 * each load.
 */
using System.IO;
using UnityEngine;

public class SvoVoxelsSaveSystem : VoxelsSaveSystem {

	protected override SparseVoxelOctree ReadFrom(FileStream input) {
		SparseVoxelOctree svo = ScriptableObject.CreateInstance<SparseVoxelOctree>();
		svo.ReadFrom(new BinaryReader(input));
		return svo;
	}

	protected override void WriteTo(FileStream output, SparseVoxelOctree svo) {
		svo.WriteTo(new BinaryWriter(output));
	}

}
