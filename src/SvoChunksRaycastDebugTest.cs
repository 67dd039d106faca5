/*
 * Each frame, casts an unlimited-length ray from the mouse through _camera into the filter's SVO
 * chunk grid. It draws the ray, the SVO bounds and a wire cube for every chunk that
 * SvoChunksRaycast yields, in the SVO transform's space. It does nothing without an SVO or a
 * camera.
 */
using UnityEngine;

/// <summary>This component is just for debugging SvoGrid raycasting.</summary>
public class SvoChunksRaycastDebugTest : MonoBehaviour
{
	public SvoFilter svoFilter;

	public Camera _camera;

	public float duration;

	public bool depthTest;

	public Color svoBoundsColor = Color.red;

	public Color rayColor = Color.blue;

	public Color traversedChunksColor = Color.yellow;

	public float rayLength = 100.0f;
	
	
	public void Update()
	{
		SparseVoxelOctree svo = svoFilter != null ? svoFilter.SharedSvo : null;
		if (svo == null || _camera == null)
		{
			return;
		}
		
		Transform svoTr = svoFilter.transform;
		
		// Build camera ray
		Ray ray = _camera.ScreenPointToRay(Input.mousePosition);
		
		// Raycast
		SvoChunksRaycast rst = new SvoChunksRaycast(svoTr, svo, ray, float.PositiveInfinity);
		
		// Only rayLength is drawn, but the raycast itself is unbounded.
		Debug.DrawRay(ray.origin, rayLength * ray.direction, rayColor, duration, depthTest);
		
		// Draw svo bounds
		DebugTools.DrawWireCube(svoTr, svo.Center, svo.Size, svoBoundsColor, duration, depthTest);
		
		// Draw hit grid chunks
		float chunkLength = svo.ChunkLength;
		Vector3 chunkSize = new Vector3(chunkLength, chunkLength, chunkLength);
		// A chunk center is the origin plus half a chunk plus index times chunk length. For
		// example, with length 2, chunk (1,0,0) is at Origin + (3,1,1).
		Vector3 startPoint = svo.Origin + 0.5f * chunkSize;
		foreach (vec3i chunk in rst)
		{
			Vector3 offset = new Vector3(chunk.x * chunkLength, chunk.y * chunkLength, chunk.z * chunkLength);
			DebugTools.DrawWireCube(svoTr, startPoint + offset, chunkSize, traversedChunksColor, duration, depthTest);
		}
	}
}
