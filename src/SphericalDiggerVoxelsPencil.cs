/*
 * Digs a spherical hole along the pointer ray while a press is held. Pointer-down arms the tool,
 * may snapshot the octree and resets the dig budget. Update adds digSpeed times the frame time to
 * that budget and calls Step until the budget is spent or Step finds no octree or no contact. Each
 * Step empties the first voxel the sphere cast reaches and every later cast voxel within a set
 * distance beyond it, then reports that distance as the depth dug. Pointer-up drops the snapshot
 * and advances the undo manager.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class SphericalDiggerVoxelsPencil : UndoableVoxelsEditorTool, IDragHandler, IPointerDownHandler, IPointerUpHandler
{
	[Header("Parameters")]

	public EventFilter eventFilter;

	[SerializeField]
	private float range = float.PositiveInfinity;

	[SerializeField]
	private float radius;

	[SerializeField]
	private bool radiusInVoxels;

	[SerializeField]
	private float depth;

	[SerializeField]
	private float digSpeed;

	[SerializeField]
	private bool memorizeSurface = true;

	[Header("Events")]

	public FloatEvent onRangeChanged = new FloatEvent();
	public FloatEvent onRadiusChanged = new FloatEvent();
	public BoolEvent onRadiusInVoxelsChanged = new BoolEvent();
	public FloatEvent onDepthChanged = new FloatEvent();
	public FloatEvent onDigSpeedChanged = new FloatEvent();
	public BoolEvent onMemorizeSurfaceChanged = new BoolEvent();

	private PointerEventData lastEvent;
	private bool applying = false;
	private float toDig; // Accumulated depth left to dig
	private SparseVoxelOctree svoCopy;

	public float Range
	{
		get => range;
		set
		{
			if (value < 0)
			{
				value = 0;
			}

			if (value != range)
			{
				range = value;
				onRangeChanged.Invoke(value);
			}
		}
	}

	public float Radius
	{
		get => radius;
		set
		{
			if (value < 0)
			{
				value = 0;
			}

			if (value != radius)
			{
				radius = value;
				onRadiusChanged.Invoke(value);
			}
		}
	}

	public bool RadiusInVoxels
	{
		get => radiusInVoxels;
		set
		{
			if (value != radiusInVoxels)
			{
				radiusInVoxels = value;
				onRadiusInVoxelsChanged.Invoke(value);
			}
		}
	}

	public float Depth
	{
		get => depth;
		set
		{
			if (value < 0)
			{
				value = 0;
			}

			if (value != depth)
			{
				depth = value;
				onDepthChanged.Invoke(value);
			}
		}
	}

	public float DigSpeed
	{
		get => digSpeed;
		set
		{
			if (value < 0)
			{
				value = 0;
			}

			if (value != digSpeed)
			{
				digSpeed = value;
				onDigSpeedChanged.Invoke(value);
			}
		}
	}

	public bool MemorizeSurface
	{
		get => memorizeSurface;
		set
		{
			if (value != memorizeSurface)
			{
				memorizeSurface = value;
				onMemorizeSurfaceChanged.Invoke(value);
			}
		}
	}

	private void OnValidate()
	{
		Range = Mathf.Max(0, range);
		Radius = Mathf.Max(0, radius);
		Depth = Mathf.Max(0, depth);
		DigSpeed = Mathf.Max(0, digSpeed);
	}

	public void SetRadius(float value, bool inVoxels)
	{
		Radius = value;
		RadiusInVoxels = inVoxels;
	}

	public void OnPointerDown(PointerEventData evt)
	{
		if (eventFilter != null && !eventFilter.AcceptEvent(evt))
		{
			return;
		}

		if (memorizeSurface)
		{
			SparseVoxelOctree svo = Svo;

			if (svo != null)
			{
				svoCopy = Instantiate(svo);
			}
		}

		applying = true;
		lastEvent = evt;
		toDig = 0;
	}

	public void OnDrag(PointerEventData evt)
	{
		if (eventFilter != null && !eventFilter.AcceptEvent(evt))
		{
			return;
		}

		lastEvent = evt;
	}

	public void OnPointerUp(PointerEventData evt)
	{
		if (eventFilter != null && !eventFilter.AcceptEvent(evt))
		{
			return;
		}

		if (svoCopy != null)
		{
			Destroy(svoCopy);
			svoCopy = null;
		}
		
		IncrementUndoManager();
		applying = false;
	}

	private void Update()
	{
		if (!applying)
		{
			return;
		}

		if (!RenderPanelRaycasterUtils.TryGetRay(lastEvent, out Ray ray))
		{
			return;
		}

		// The budget is topped up only once the last one is spent; digSpeed 2 over a 0.1 s frame
		// adds 0.2. If Step found nothing, the unspent budget is kept rather than grown, and a
		// zero digSpeed never starts the loop.
		if (toDig <= 0)
		{
			toDig += digSpeed * Time.deltaTime;
		}

		// Overshoot carries over: with 0.2 to dig and steps of 0.15, two steps leave -0.1, so the
		// next frame's 0.2 top-up yields 0.1.
		while (toDig > 0 && Step(ray, out float diggedDepth))
		{
			toDig -= diggedDepth;
		}
	}

	private bool Step(Ray ray, out float diggedDepth)
	{
		SparseVoxelOctree svo = memorizeSurface ? svoCopy : Svo;

		if (svo == null)
		{
			diggedDepth = 0;
			return false;
		}
		
		Transform svoTransform = editor.Target.transform;
		float voxelLength = svo.VoxelLength;
		
		// Maps integer voxel coordinates to world positions of voxel centers: with a zero origin
		// and voxelLength 0.1, voxel (2,0,0) lands at local (0.25, 0.05, 0.05) before the object
		// transform is applied.
		Matrix4x4 svoSpace = svoTransform.localToWorldMatrix *
		                     Matrix4x4.TRS(svo.Origin + voxelLength * 
			                     new Vector3(0.5f, 0.5f, 0.5f), Quaternion.identity, 
			                     new Vector3(voxelLength, voxelLength, voxelLength));

		SvoVoxelsSphereCast.RadiusType radiusType = radiusInVoxels
			                                            ?
			                                            SvoVoxelsSphereCast.RadiusType.Voxels
			                                            : SvoVoxelsSphereCast.RadiusType.World;
		
		var svoEnumerable = new SvoVoxelsSphereCast(svoTransform, svo, ray, range,
			radius, radiusType, true);

		var voxels = svoEnumerable.GetEnumerator();

		if (!voxels.MoveNext())
		{
			// No contact
			diggedDepth = 0;
			return false;
		}
		
		// Register voxels to modify for undo
		RegisterForUndo();

		Vector3 scale = svoTransform.lossyScale;
		// World length of one voxel along the largest scale axis; it turns a voxel-count radius
		// into world units (3 voxels at scale 2 and voxelLength 0.1 give 0.6) and is the least
		// depth a step removes.
		float maxScale = Mathf.Max(scale.x, scale.y, scale.z) * voxelLength;
		
		float svoRadius = radius;

		if (radiusInVoxels)
		{
			svoRadius *= maxScale;
		}

		float svoRadiusSqr = svoRadius * svoRadius;
		vec3i firstVoxel = voxels.Current;
		Vector3 firstPoint = svoSpace.MultiplyPoint(firstVoxel);

		// Get distance where there's collision
		float colliderDist =
			PhysicsUtils.GetSphereCastCollisionDistance(firstPoint, ray, svoRadiusSqr);

		// Each step reaches max(depth, maxScale) past the first voxel's distance, and that same
		// amount becomes diggedDepth; colliderDist 1.3 with depth 0.05 and maxScale 0.2 gives
		// toDist 1.5 and 0.2 dug.
		float toDist = colliderDist + Mathf.Max(depth, maxScale);

		// Set first voxel has to be nothing
		SetVoxel(firstVoxel, false);

		// Remove everything within the raycast distance
		while (voxels.MoveNext())
		{
			vec3i voxel = voxels.Current;
			Vector3 point = svoSpace.MultiplyPoint(voxel);
			float distance =
				PhysicsUtils.GetSphereCastCollisionDistance(point, ray, svoRadiusSqr);

			// The cast sorts voxels by distance only within each step along the ray, so one beyond
			// toDist is skipped rather than ending the removal.
			if (distance > toDist)
			{
				continue;
			}

			SetVoxel(voxel, false);
		}

		diggedDepth = toDist - colliderDist;
		return true;
	}
}
