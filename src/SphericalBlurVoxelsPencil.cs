/*
 * Smooths the voxel surface under the pointer while a press is held. Pointer-down arms the tool
 * and may snapshot the octree, drag only stores the newest event, and Update calls Apply every
 * frame with a ray rebuilt from that event, so a pointer held still keeps smoothing. Apply centers
 * a sphere on the first voxel the ray hits, measures a weighted solid ratio around each voxel in
 * it, and fills or empties those that lean clearly one way. Pointer-up drops the snapshot and
 * advances the undo manager.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class SphericalBlurVoxelsPencil : UndoableVoxelsEditorTool, IDragHandler, IPointerDownHandler, IPointerUpHandler
{
	[Header("Parameters")]

	public EventFilter eventFilter;

	[SerializeField]
	private float range = float.PositiveInfinity;

	[SerializeField]
	private float radius = 0.5f;

	[SerializeField]
	private bool radiusInVoxels = false;

	[SerializeField]
	private float blurRadius = 0.5f;

	[SerializeField]
	private bool blurRadiusInVoxels = false;

	[SerializeField]
	private float strength = 1;

	[SerializeField]
	private bool allowFilling = true;

	[SerializeField]
	private bool allowEmptying = true;

	/// <summary>
	/// When true, Apply takes its hit and its blur ratios from a copy made at pointer-down, so the
	/// stroke keeps sampling the surface as it was when the press began.
	/// </summary>
	[SerializeField]
	private bool memorizeSurface = true;

	[Header("Events")]

	public FloatEvent onRangeChanged = new FloatEvent();
	public FloatEvent onRadiusChanged = new FloatEvent();
	public BoolEvent onRadiusInVoxelsChanged = new BoolEvent();
	public FloatEvent onBlurRadiusChanged = new FloatEvent();
	public BoolEvent onBlurRadiusInVoxelsChanged = new BoolEvent();
	public FloatEvent onStrengthChanged = new FloatEvent();
	public BoolEvent onAllowFillingChanged = new BoolEvent();
	public BoolEvent onAllowEmptyingChanged = new BoolEvent();
	public BoolEvent onMemorizeSurfaceChanged = new BoolEvent();

	private PointerEventData lastEvent;
	private bool applying = false;
	private SparseVoxelOctree svoCopy;

	private BetterList<vec3i> toFill = new BetterList<vec3i>();
	private BetterList<vec3i> toEmpty = new BetterList<vec3i>();

	public float Range
	{
		get => range;
		set
		{
			// Negative values clamp to 0, and the event fires only when the stored value actually
			// changes; the other numeric setters follow the same rule.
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

	public float Strength
	{
		get => strength;
		set
		{
			if (value < 0)
			{
				value = 0;
			}

			if (value != strength)
			{
				strength = value;
				onStrengthChanged.Invoke(value);
			}
		}
	}

	public float BlurRadius
	{
		get => blurRadius;
		set
		{
			if (value < 0)
			{
				value = 0;
			}

			if (value != blurRadius)
			{
				blurRadius = value;
				onBlurRadiusChanged.Invoke(value);
			}
		}
	}

	public bool BlurRadiusInVoxels
	{
		get => blurRadiusInVoxels;
		set
		{
			if (value != blurRadiusInVoxels)
			{
				blurRadiusInVoxels = value;
				onBlurRadiusInVoxelsChanged.Invoke(value);
			}
		}
	}

	public bool AllowFilling
	{
		get => allowFilling;
		set
		{
			if (value != allowFilling)
			{
				allowFilling = value;
				onAllowFillingChanged.Invoke(value);
			}
		}
	}

	public bool AllowEmptying
	{
		get => allowEmptying;
		set
		{
			if (value != allowEmptying)
			{
				allowEmptying = value;
				onAllowEmptyingChanged.Invoke(value);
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
		// Inspector edits have already written the fields, so these setters see an equal value and
		// stay silent unless clamping changes it, e.g. a range of -1 becomes 0 and raises
		// onRangeChanged.
		Range = Mathf.Max(0, range);
		Radius = Mathf.Max(0, radius);
		Strength = Mathf.Max(0, strength);
		BlurRadius = Mathf.Max(0, blurRadius);
	}

	public void SetRadius(float value, bool inVoxels)
	{
		Radius = value;
		RadiusInVoxels = inVoxels;
	}

	public void SetBlurRadius(float value, bool inVoxels)
	{
		BlurRadius = value;
		BlurRadiusInVoxels = inVoxels;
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

		Apply(ray);
	}

	private void Apply(Ray ray)
	{
		SparseVoxelOctree svo = memorizeSurface ? svoCopy : Svo;

		if (svo == null || strength <= 0f || blurRadius <= 0f)
		{
			return;
		}

		Transform svoTransform = editor.Target.transform;

		SvoVoxelsRaycast raycast = new SvoVoxelsRaycast(svoTransform, svo, ray,
			range, svo.MaxDepth);

		var voxels = raycast.GetEnumerator();

		if (!voxels.MoveNext())
		{
			// No contact
			return;
		}

		// Register voxels to modify for undo
		RegisterForUndo();

		// Only the first voxel the ray reaches is read; it becomes the sphere center, and undo was
		// registered only because there was contact.
		vec3i point = voxels.Current;

		// Compute inverse of the max scale for radius in voxels calculations
		Vector3 scale = svoTransform.lossyScale;
		// Dividing by the largest absolute axis scale turns world lengths into object-space ones;
		// for lossyScale (2, -4, 1) the factor is 0.25.
		float inverseMaxScale =
			1 / Mathf.Max(Mathf.Abs(scale.x), Mathf.Abs(scale.y), Mathf.Abs(scale.z));

		// Compute radius
		float svoRadius = radius;

		if (!radiusInVoxels)
		{
			svoRadius *= inverseMaxScale;
		}

		// Compute blur radius
		float svoBlurRadius = blurRadius;

		// A world-unit blur radius also goes through VoxelsPerUnit, so it ends up counted in
		// voxels: 0.5 with the 0.25 factor above and 16 voxels per unit gives 2.
		if (!blurRadiusInVoxels)
		{
			svoBlurRadius *= inverseMaxScale;
			svoBlurRadius *= svo.VoxelsPerUnit;
		}

		// Pre-compute deltas weights for blur
		VoxelsBlur.DeltaWeight[] deltaWeights = VoxelsBlur.GetSphereDeltaWeights(
			svoBlurRadius, strength);

		// Compute gray zone
		float grayZone = VoxelsBlur.GetGrayZone(strength);

		// Every ratio is computed before any SetVoxel call, so writes made in this pass cannot
		// shift ratios measured later in it.
		toFill.Clear();
		toEmpty.Clear();

		// Compute blur for each voxel in the radius
		foreach (vec3i blurVoxel in SvoUtility.GetVoxelsSphere(svo,
			point, svoRadius, radiusInVoxels))
		{
			float solidRatio = VoxelsBlur.GetSolidRatio(svo, blurVoxel, deltaWeights);

			// Ratios within grayZone of one half are left unchanged; with a grayZone of 0.1, a
			// ratio of 0.55 is skipped, 0.7 is filled and 0.2 emptied. With a zero grayZone, a
			// ratio of exactly 0.5 is not skipped and goes to toEmpty.
			if (Mathf.Abs(solidRatio - 0.5f) < grayZone)
			{
				continue;
			}

			if (solidRatio > 0.5f)
			{
				toFill.Add(blurVoxel);
			}
			else
			{
				toEmpty.Add(blurVoxel);
			}
		}

		if (allowFilling)
		{
			for (int i = toFill.Count - 1; i >= 0; i--)
			{
				SetVoxel(toFill[i], true);
			}
		}

		if (allowEmptying)
		{
			for (int i = toEmpty.Count - 1; i >= 0; i--)
			{
				SetVoxel(toEmpty[i], false);
			}
		}

		toFill.Clear();
		toEmpty.Clear();
	}
}
