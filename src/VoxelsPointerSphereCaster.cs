/*
 * Reports where a sphere cast from the pointer first touches the target's shared octree. While the
 * pointer is over this object, Update casts every frame and raises onCollision with the world
 * contact point, or onNoCollision when the cast finds nothing. Leaving raises onNoCollision once
 * and stops the casting.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class VoxelsPointerSphereCaster : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {

	[Header("Parameters")]
	public SvoFilter target;
	[SerializeField] private float range;
	[SerializeField] private float radius;
	[SerializeField] private SvoVoxelsSphereCast.RadiusType radiusType;
	/// <summary>
	/// Set on enter and cleared on exit; while null, Update raises no event.
	/// </summary>
	private PointerEventData pointer;

	[Header("Events")]
	public Vector3Event onCollision = new Vector3Event();
	public UnityEvent onNoCollision = new UnityEvent();

	public float Range {
		get {
			return range;
		}
		set {
			range = value;
		}
	}

	public float Radius {
		get {
			return radius;
		}
		set {
			radius = value;
		}
	}

	public void OnPointerEnter(PointerEventData evt) {
		pointer = evt;
	}

	public void OnPointerExit(PointerEventData evt) {
		pointer = null;
		onNoCollision.Invoke();
	}

	private void Update() {
		if (target == null) {
			return;
		}

		SparseVoxelOctree svo = target.SharedSvo;
		if (svo == null) {
			return;
		}
		Ray ray;
		if (!TryGetRay(out ray)) {
			return;
		}

		Transform svoTransform = target.transform;
		var enumerator = new SvoVoxelsSphereCast(svoTransform, svo, ray, range, radius, radiusType, true);
		var enumerator2 = enumerator.GetEnumerator();
		if (enumerator2.MoveNext()) {
			vec3i first = enumerator2.Current;
			Matrix4x4 matrix = SvoUtility.GetVoxelsToWorldSpaceTransformMatrix(svo, svoTransform);
			Vector3 sphereCenter = matrix.MultiplyPoint(first);
			float maxDistance = GetWorldRadius(svoTransform, svo);
			float sqrMaxDistance = maxDistance * maxDistance;
			// The distance along the ray comes from the first hit voxel's world centre and the
			// squared world radius.
			float distance = PhysicsUtils.GetSphereCastCollisionDistance(sphereCenter, ray, sqrMaxDistance);
			onCollision.Invoke(ray.GetPoint(distance));
		} else {
			onNoCollision.Invoke();
		}
	}

	private bool TryGetRay(out Ray ray) {
		if (pointer == null) {
			ray = default(Ray);
			return false;
		}

		// Mouse & Touch are two different APIs :(
		Vector2 pos = Input.mousePosition;
		int pointerId = pointer.pointerId;
		// Non-negative pointer ids are treated as touch indices; mouse pointers in Unity's event
		// system have negative ids and keep the mouse position.
		if (pointerId >= 0) {
			// A touch id at or past the current touch count yields no ray.
			if (pointerId >= Input.touchCount) {
				ray = default(Ray);
				return false;
			}
			pos = Input.GetTouch(pointerId).position;
		}

		return RenderPanelRaycasterUtils.ScreenPointToRay(pointer, pos, out ray);
	}

	private float GetWorldRadius(Transform svoTransform, SparseVoxelOctree svo) {
		if (radiusType == SvoVoxelsSphereCast.RadiusType.World) {
			return radius;
		}

		Vector3 lossyScale = svoTransform.lossyScale;
		float maxLossyScale = Mathf.Max(lossyScale.x, lossyScale.y, lossyScale.z);

		float worldRadius = maxLossyScale;
		// Example: lossy scale (1, 3, 2), voxel length 0.25 and a radius of 2 in voxel units give
		// 3 × 0.25 × 2 = 1.5 world units; any other non-world type uses only the largest scale.
		if (radiusType == SvoVoxelsSphereCast.RadiusType.Voxels) {
			worldRadius *= svo.VoxelLength;
		}

		return worldRadius * radius;
	}

}
