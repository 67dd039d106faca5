/*
 * Each frame, sweeps a sphere along the mouse ray from _camera through the filter's SVO with
 * SvoVoxelsSphereCast, with unlimited length and the radius read in radiusType space. It draws the
 * ray, the SVO bounds and a full-resolution wire cube for every voxel yielded. It does nothing
 * without an SVO or a camera.
 */
using UnityEngine;

public class SvoVoxelsSphereCastDebugTest : MonoBehaviour
{
	public SvoFilter svoFilter;
	public Camera _camera;
	public float duration;
	public bool brushAddMater;
	public SvoVoxelsSphereCast.RadiusType radiusType = SvoVoxelsSphereCast.RadiusType.World;
	public float radius = 1.0f;
	public Color svoBoundsColor = Color.red;
	public Color rayColor = Color.blue;
	public Color traversedvoxelsColor = Color.cyan;
	public float rayLength = 100.0f;
	public bool depthTest = true;
	
	public void Update()
	{
		SparseVoxelOctree svo = svoFilter != null ? svoFilter.SharedSvo : null;
		if (svo == null || _camera == null)
		{
			return;
		}
		
		Transform svoTr = svoFilter.transform;
			
		// Raycast
		Ray ray = _camera.ScreenPointToRay(Input.mousePosition);
		// The last argument true requests solid voxels rather than empty ones.
		SvoVoxelsSphereCast rst = new SvoVoxelsSphereCast(svoTr, svo, ray, float.PositiveInfinity, radius, radiusType, true);
		
		Debug.DrawRay(ray.origin, rayLength * ray.direction, rayColor, duration, depthTest);
		
		// Draw svo bounds
		DebugTools.DrawWireCube(svoTr, svo.Center, svo.Size, svoBoundsColor, duration, depthTest);
		
		// Draw hit voxels
		float voxelLength = 1 / svo.VoxelsPerUnit;
		// A full-resolution voxel edge is 1 / VoxelsPerUnit, e.g. 0.25 at 4 voxels per unit.
		Vector3 voxelSize = new Vector3(voxelLength, voxelLength, voxelLength);
		Vector3 startPoint = svo.Origin + 0.5f * voxelSize;
		// Cubes are drawn in the order the sphere cast yields voxels.
		foreach (vec3i voxel in rst)
		{
			Vector3 offset = new Vector3(voxel.x * voxelLength, voxelLength * voxel.y, voxelLength * voxel.z);
			DebugTools.DrawWireCube(svoTr, startPoint + offset, voxelSize, traversedvoxelsColor, duration, depthTest);
		}
	}
}
