/*
 * Save system for a mesh format handled by StlUtility: loading imports mesh buffers and voxelizes
 * them into an octree, saving meshes the target's shared octree and exports it.
 */
using System.IO;
using UnityEngine;

public class StlVoxelsSaveSystem : VoxelsSaveSystem {

	[Header("Converters")]
	public MeshVoxelizer voxelizer;
	public SvoVectorizer vectorizer;

	protected override SparseVoxelOctree ReadFrom(FileStream input) {
		MeshBuffers buffers = StlUtility.ImportMeshBuffers(string.Empty, new BinaryReader(input), true);
		voxelizer.Voxelize(buffers);
		return voxelizer.resultSvo;
	}

	protected override void WriteTo(FileStream output, SparseVoxelOctree svo) {
		MeshBuffers buffers = vectorizer.GetWholeSvoMeshBuffers(targetSvo.SharedSvo); 
		StlUtility.ExportMesh(buffers, new BinaryWriter(output));
	}

}
