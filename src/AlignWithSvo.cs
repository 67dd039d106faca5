/*
 * Keeps this object's rotation equal to an SvoFilter's transform. It can snap any chosen axis of
 * its position, measured in the target's local space, to the minimum, center or maximum of the
 * shared SVO's bounds. It can also set each chosen local scale axis to that bounds size times
 * scaleFactor. While enabled it listens to the filter's reference and voxel events, and OnValidate
 * moves those listeners when the inspector assigns a different target.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>Aligns this game object to the specified SVO.</summary>
[ExecuteInEditMode]
public class AlignWithSvo : MonoBehaviour
{
	/// <summary>
	/// Per-axis snapping mode. None leaves that coordinate where it is.
	/// </summary>
	public enum Alignment
	{
		None,
		Minimum,
		Center,
		Maximum
	}
	
	
	[Header("Target")]
	[SerializeField] SvoFilter target;
	
	[Header("Alignment")]
	public Alignment alignX = Alignment.None;
	public Alignment alignY = Alignment.None;
	public Alignment alignZ = Alignment.None;

	/// <summary>
	/// Each flag replaces that local scale axis with scaleFactor times the bounds size.
	/// </summary>
	public bool scaleX, scaleY, scaleZ;

	[Header("Scale")]
	public Vector3 scaleFactor = Vector3.one;
	

	/// <summary>
	/// The target seen by the previous OnValidate, so its listeners can be removed once a new
	/// filter is assigned.
	/// </summary>
	SvoFilter lastTarget;

	
	void OnValidate()
	{
		// Listeners are only swapped while active, because OnEnable and OnDisable handle them
		// otherwise.
		if (isActiveAndEnabled && target != lastTarget)
		{
			StopListening(lastTarget);
			StartListening(target);
		}
		lastTarget = target;
		if (isActiveAndEnabled)
		{
			Refresh();
		}
	}
	
	void OnEnable()
	{
		StartListening(target);
		Refresh();
	}
	
	void OnDisable()
	{
		StopListening(target);
	}
	
	/// <summary>Start listen to the SVO filter events.</summary>
	void StartListening(SvoFilter sf)
	{
		if (sf != null)
		{
			sf.onReferenceChanged.AddListener(OnReferenceChange);
			sf.onVoxelsChanged.AddListener(OnVoxelsChange);
		}
	}
	
	/// <summary>Stop listen to the SVO filter events.</summary>
	void StopListening(SvoFilter sf)
	{
		if (sf != null)
		{
			sf.onReferenceChanged.RemoveListener(OnReferenceChange);
			sf.onVoxelsChanged.RemoveListener(OnVoxelsChange);
		}
	}

	/// <summary>Refreshes transform when SVO reference is changed (svo force).</summary>
	void OnReferenceChange(SparseVoxelOctree oldSvo, SparseVoxelOctree newSvo)
	{
		Refresh();
	}
	
	/// <summary>Refreshes transform when SVO voxels data is changed without svo reference change (svo volume).</summary>
	void OnVoxelsChange(SparseVoxelOctree svo, List<vec3i> dirtyChunks)
	{
		// Only a null or empty dirty list triggers a refresh, so edits that list specific chunks
		// leave the transform alone.
		if (dirtyChunks == null || dirtyChunks.Count == 0)
		{
			Refresh();
		}
	}

	/// <summary>Refreshes transform.</summary>
	public void Refresh()
	{
		if (target == null) return;
		
		Transform tr = transform;
		Transform targetTr = target.transform;

		SparseVoxelOctree s = target.SharedSvo;
		// With no SVO an empty Bounds is used, so aligned axes snap to the target's origin and
		// scaled axes become 0.
		Bounds b = s != null ? s.Bounds : new Bounds();
		
		// Update rotation
		tr.rotation = targetTr.rotation;

		// Update position
		Vector3 pos = targetTr.InverseTransformPoint(tr.position);
		// pos is in the target's local space, where the bounds live. For example, bounds from
		// (-2,0,0) to (2,4,4) with alignY Maximum give local y = 4.
		AlignPosition(ref pos, b, 0, alignX);
		AlignPosition(ref pos, b, 1, alignY);
		AlignPosition(ref pos, b, 2, alignZ);
		tr.position = targetTr.TransformPoint(pos);
		
		// Update scale
		Vector3 sc = tr.localScale;
		Vector3 size = b.size;
		// For example, scaleFactor.x 1 and a bounds size of 4 give localScale.x 4.
		if (scaleX) sc.x = scaleFactor.x * size.x;
		if (scaleY) sc.y = scaleFactor.y * size.y;
		if (scaleZ) sc.z = scaleFactor.z * size.z;
		tr.localScale = sc;
	}

	/// <summary>
	/// axis indexes the Vector3 as 0, 1 or 2. None matches no case and leaves pos unchanged.
	/// </summary>
	void AlignPosition(ref Vector3 pos, Bounds bounds, int axis, Alignment alignment)
	{
		switch (alignment)
		{
		case Alignment.Minimum:
			pos[axis] = bounds.min[axis];
			break;
		case Alignment.Center:
			pos[axis] = bounds.center[axis];
			break;
		case Alignment.Maximum:
			pos[axis] = bounds.max[axis];
			break;
		}
	}
}
