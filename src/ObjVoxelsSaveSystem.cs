/*
 * Save system that meshes the target's shared voxel octree and writes it out through ObjUtility;
 * loading from this format throws NotSupportedException.
 */
using System.IO;
using UnityEngine;

public class ObjVoxelsSaveSystem : VoxelsSaveSystem {

	[Header("Converters")]
	public SvoVectorizer vectorizer;

	protected override SparseVoxelOctree ReadFrom(FileStream input) {
		throw new System.NotSupportedException();
	}

	protected override void WriteTo(FileStream output, SparseVoxelOctree svo) {
		MeshBuffers buffers = vectorizer.GetWholeSvoMeshBuffers(targetSvo.SharedSvo);
		ObjUtility.ExportMesh(buffers, new BinaryWriter(output));
	}

}
