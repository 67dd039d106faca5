/*
 * Each frame, casts an unlimited-length mouse ray from _camera through the filter's SVO with
 * SvoVoxelsRaycast at a chosen depth. It draws the ray, the SVO bounds and a wire cube for every
 * voxel returned at that depth, in the SVO transform's space. It does nothing without an SVO or a
 * camera.
 */
using UnityEngine;

/// <summary>This component is just for debugging SvoGrid raycasting.</summary>
public class SvoVoxelsRaycastDebugTest : MonoBehaviour
{
	public SvoFilter svoFilter;

	public Camera _camera;

	public float duration;

	public bool brushAddMater;

	public int depth = -1; // < 0 = max possible depth

	public Color svoBoundsColor = Color.red;

	public Color rayColor = Color.blue;

	public Color traversedvoxelsColor = Color.cyan;

	public float rayLength = 100.0f;

	public bool depthTest = true;

	public float brushRadius = 1.0f;
	
	
	// Update is called once per frame
	public void Update()
	{
		SparseVoxelOctree svo = svoFilter != null ? svoFilter.SharedSvo : null;
		if (svo == null || _camera == null)
		{
			return;
		}

		Transform svoTr = svoFilter.transform;
		// A negative value, or one at or above MaxDepth, uses MaxDepth. For example, with MaxDepth
		// 4, depth 2 stays 2 and -1 becomes 4.
		int depth = this.depth >= 0 && this.depth < svo.MaxDepth ? this.depth : svo.MaxDepth;

		// Build camera ray
		Ray ray = _camera.ScreenPointToRay(Input.mousePosition);
		
		// Raycast
		SvoVoxelsRaycast rst = new SvoVoxelsRaycast(svoTr, svo, ray, float.PositiveInfinity, depth);

		Debug.DrawRay(ray.origin, rayLength * ray.direction, rayColor, duration, depthTest);

		// Draw svo bounds
		DebugTools.DrawWireCube(svoTr, svo.Center, svo.Size, svoBoundsColor, duration, depthTest);

		// Draw hit voxels
		float voxelLength = svo.ChunkLength / (1 << depth);
		// Voxels at this depth have an edge of ChunkLength / 2^depth, e.g. 8 / 4 = 2 at depth 2.
		Vector3 voxelSize = new Vector3(voxelLength, voxelLength, voxelLength);
		Vector3 startPoint = svo.Origin + 0.5f * voxelSize;
		foreach (vec3i voxel in rst)
		{
			// Each voxel center is the origin plus half a voxel plus index times voxel edge.
			Vector3 offset = new Vector3(voxel.x * voxelLength, voxelLength * voxel.y, voxelLength * voxel.z);
			DebugTools.DrawWireCube(svoTr, startPoint + offset, voxelSize, traversedvoxelsColor, duration, depthTest);
		}
	}
}
