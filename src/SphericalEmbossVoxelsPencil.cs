/*
 * Stroke tool that grows a voxel surface back toward the viewer under the pointer. An accepted
 * press starts a stroke and, with memorizeSurface on, clones the octree so hits are taken against
 * the surface as it was at the press. Drags only update the stored pointer event. Each frame
 * Update turns embossSpeed into a depth budget that Step spends by raycasting to the surface and
 * solidifying the voxels of a sphere cast running back along the ray. Release ends the stroke as
 * one undo group, and every setting setter clamps negatives to zero and raises its event only on a
 * real change.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class SphericalEmbossVoxelsPencil : UndoableVoxelsEditorTool, IDragHandler, IPointerDownHandler, IPointerUpHandler {

	[Header("Parameters")]
	public EventFilter eventFilter;
	[SerializeField] private float range = Mathf.Infinity;
	[SerializeField] private float radius;
	[SerializeField] private bool radiusInVoxels;
	[SerializeField] private float depth;
	[SerializeField] private float embossSpeed;
	[SerializeField] private bool memorizeSurface = true;

	[Header("Events")]
	public FloatEvent onRangeChanged = new FloatEvent();
	public FloatEvent onRadiusChanged = new FloatEvent();
	public BoolEvent onRadiusInVoxelsChanged = new BoolEvent();
	public FloatEvent onDepthChanged = new FloatEvent();
	public FloatEvent onEmbossSpeedChanged = new FloatEvent();
	public BoolEvent onMemorizeSurfaceChanged = new BoolEvent();

	/// <summary>
	/// Most recent accepted pointer event; Update rebuilds the ray from it each frame, so holding
	/// still keeps embossing the same spot.
	/// </summary>
	private PointerEventData lastEvent;

	/// <summary>
	/// True between an accepted press and an accepted release; Update does nothing otherwise.
	/// </summary>
	private bool applying;
	/// <summary>
	/// Remaining depth budget for the stroke in world units; a step that overshoots leaves it
	/// negative, and that debt is paid from the next frame's budget.
	/// </summary>
	private float toEmboss;

	/// <summary>
	/// Snapshot taken at press when memorizeSurface is on; Step reads from it while edits go to the
	/// editor's octree, so voxels added during the stroke do not move the surface being hit.
	/// </summary>
	private SparseVoxelOctree svoCopy;

	public float Range {
		get {
			return range;
		}
		set {
			// Negative values become zero, and the event fires only when the stored value actually
			// changes; the other numeric setters follow the same rule.
			if (value < 0) {
				value = 0;
			}
			if (value != range) {
				range = value;
				onRangeChanged.Invoke(value);
			}
		}
	}

	public float Radius {
		get {
			return radius;
		}
		set {
			if (value < 0) {
				value = 0;
			}
			if (value != radius) {
				radius = value;
				onRadiusChanged.Invoke(value);
			}
		}
	}

	public bool RadiusInVoxels {
		get {
			return radiusInVoxels;
		}
		set {
			if (value != radiusInVoxels) {
				radiusInVoxels = value;
				onRadiusInVoxelsChanged.Invoke(value);
			}
		}
	}

	public float Depth {
		get {
			return depth;
		}
		set {
			if (value < 0) {
				value = 0;
			}
			if (value != depth) {
				depth = value;
				onDepthChanged.Invoke(value);
			}
		}
	}

	public float EmbossSpeed {
		get {
			return embossSpeed;
		}
		set {
			if (value < 0) {
				value = 0;
			}
			if (value != embossSpeed) {
				embossSpeed = value;
				onEmbossSpeedChanged.Invoke(value);
			}
		}
	}

	public bool MemorizeSurface {
		get {
			return memorizeSurface;
		}
		set {
			if (value != memorizeSurface) {
				memorizeSurface = value;
				onMemorizeSurfaceChanged.Invoke(value);
			}
		}
	}

	/// <summary>
	/// Routes inspector edits through the setters, so a negative value typed in the inspector is
	/// clamped and its event raised, while unchanged values raise nothing.
	/// </summary>
	private void OnValidate() {
		this.Range = Mathf.Max(0f, range);
		this.Radius = Mathf.Max(0f, radius);
		this.Depth = Mathf.Max(0f, depth);
		this.EmbossSpeed = Mathf.Max(0f, embossSpeed);
	}

	public void SetRadius(float value, bool inVoxels) {
		this.Radius = value;
		this.RadiusInVoxels = inVoxels;
	}

	public void OnPointerDown(PointerEventData evt) {
		if (eventFilter != null && !eventFilter.AcceptEvent(evt)) {
			return;
		}

		if (memorizeSurface) {
			SparseVoxelOctree targetSvo = Svo;
			if (targetSvo != null) {
				svoCopy = Instantiate(targetSvo);
			}
		}
		applying = true;
		lastEvent = evt;
		toEmboss = 0;
	}

	public void OnDrag(PointerEventData evt) {
		if (eventFilter != null && !eventFilter.AcceptEvent(evt)) {
			return;
		}

		lastEvent = evt;
	}

	public void OnPointerUp(PointerEventData evt) {
		if (eventFilter != null && !eventFilter.AcceptEvent(evt)) {
			return;
		}
		// The snapshot is destroyed on release so the next stroke captures the surface afresh.
		if (svoCopy != null) {
			Destroy(svoCopy);
			svoCopy = null;
		}
		// Closes the undo group so the whole stroke undoes as one step, and empties the editor's
		// change records.
		IncrementUndoManager();
		applying = false;
	}

	private void Update() {
		if (!applying) {
			return;
		}
		Ray ray;
		if (!RenderPanelRaycasterUtils.TryGetRay(lastEvent, out ray)) {
			return;
		}

		// New budget is added only once the previous one is spent. Example: embossSpeed 2 and
		// deltaTime 0.5 give 1; steps of 0.4 leave 0.6, 0.2, then -0.2, and the next frame adds 1
		// to reach 0.8.
		if (toEmboss <= 0) {
			toEmboss += embossSpeed * Time.deltaTime;
		}

		float embossedDepth;
		// Keeps stepping until the budget is spent, no surface is hit, or a step changes no voxel.
		while (toEmboss > 0 && Step(ray, toEmboss, out embossedDepth)) {
			toEmboss -= embossedDepth;
		}
	}

	private bool Step(Ray ray, float toEmboss, out float embossedDepth) {
		// With memorizeSurface on but no snapshot (no octree at press), the step finds nothing.
		SparseVoxelOctree svo = memorizeSurface ? svoCopy : Svo; 
		if (svo == null) {
			embossedDepth = 0;
			return false;
		}
		Transform svoTransform = editor.Target.transform;
		float voxelLength = svo.VoxelLength;

		// Works supposing that the matrix only contains
		// translation, rotation and uniform scale
		Matrix4x4 vox2world = svoTransform.localToWorldMatrix * Matrix4x4.TRS(
			svo.Origin + voxelLength * new Vector3(0.5f, 0.5f, 0.5f),
			Quaternion.identity,
			new Vector3(voxelLength, voxelLength, voxelLength)
		);

		SvoVoxelsRaycast raycast = new SvoVoxelsRaycast(svoTransform, svo, ray, range, svo.MaxDepth);
		IEnumerator<vec3i> raycastEnum = raycast.GetEnumerator();
		// The first voxel the ray hits within range is the surface; with no hit there is nothing
		// to emboss.
		if (!raycastEnum.MoveNext()) {
			embossedDepth = 0;
			return false;
		}

		// Registers with the undo manager before any voxel is set.
		RegisterForUndo();
		Vector3 svoLossyScale = svoTransform.lossyScale;
		float maxLossyScale = Mathf.Max(svoLossyScale.x, svoLossyScale.y, svoLossyScale.z);
		// World size of one voxel using the largest axis scale. Example: lossy scale (2, 1, 1) and
		// voxel length 0.5 give 1, so a radius of 3 voxels becomes 3 world units.
		float svoWorldVoxelScale = maxLossyScale * voxelLength;
		float worldRadius = radius;
		if (radiusInVoxels) {
			worldRadius *= svoWorldVoxelScale;
		}

		vec3i voxel = raycastEnum.Current;
		Vector3 worldPoint = vox2world.MultiplyPoint(voxel);
		// Depth of the hit voxel's centre along the ray, found by projecting onto the ray
		// direction.
		float distance = Vector3.Dot((worldPoint - ray.origin), ray.direction);
		float maxDistance = distance + worldRadius;
		float farDistance = distance;

		// Walks further hit voxels while they lie within one world radius beyond the first hit;
		// farDistance ends at the deepest such voxel.
		while (raycastEnum.MoveNext()) {
			worldPoint = vox2world.MultiplyPoint(raycastEnum.Current);
			float dist = Vector3.Dot((worldPoint - ray.origin), ray.direction);
			if (dist <= maxDistance) {
				farDistance = dist;
			} else {
				break;
			}
		}

		// The cast runs from farDistance back toward the camera for one voxel plus the budget plus
		// one voxel, the last two capped at depth, and never starts behind the ray origin.
		// Example: farDistance 10, voxel size 1, depth 3 and budget 0.5 give 10 - (1 + 1.5) = 7.5.
		distance = Mathf.Max(0, farDistance - (svoWorldVoxelScale + Mathf.Min(depth, toEmboss + svoWorldVoxelScale)));
		bool didEmboss = false;
		vec3i resultVoxel = voxel;
		SvoVoxelsSphereCast.RadiusType effectiveRadiusType = radiusInVoxels ? SvoVoxelsSphereCast.RadiusType.Voxels : SvoVoxelsSphereCast.RadiusType.World;
		// The raw radius is passed together with its type, so the sphere cast does its own unit
		// conversion.
		SvoVoxelsSphereCast sphereCast = new SvoVoxelsSphereCast(svoTransform, svo, new Ray(ray.GetPoint(farDistance), -ray.direction), farDistance - distance, radius, effectiveRadiusType, false);
		foreach (vec3i vox in sphereCast) {
			// resultVoxel ends as the last voxel this cast actually changed.
			if (SetVoxel(vox, true)) {
				didEmboss = true;
				resultVoxel = vox;
			}
		}
		if (didEmboss) {
			worldPoint = vox2world.MultiplyPoint(resultVoxel);
			distance = Vector3.Dot((worldPoint - ray.origin), ray.direction);
			// Progress is how far the last changed voxel sits in front of farDistance along the
			// ray.
			embossedDepth = farDistance - distance;
			return true;
		}
		embossedDepth = 0;
		return false;
	}

}
