/*
 * Keeps a MeshFilter and MeshCollider showing the mesh of an assigned MeshData and reacts when
 * that data reports geometry changes. Assigning Data moves the geometry listener to the new object
 * and gives both components its mesh. The listener only sets a flag; LateUpdate then recalculates
 * normals, uploads the mesh and schedules a delayed collider rebuild.
 */
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(MeshFilter), typeof(MeshCollider))]
[RequireComponent(typeof(PointerEventTrigger), typeof(DragEventTrigger))]
public class EditableMesh : MonoBehaviour {
	
	[Header("Events")]
	public UnityEvent onDataChanged;
	public UnityEvent onGeometryChanged;

	private MeshFilter mf;
	private MeshCollider mc;
	private bool geometryChanged;
	private bool needsColliderRefresh;
	private MeshData data;

	[Header("Collider")]
	public float refreshColliderDelay = 0.5f;
	public bool dontRefreshWhileDragging = true;

	[Header("Normals")]
	public bool recalculateNormalsOnGeometryChange = true;

	private float lastChangeRealTime = Mathf.NegativeInfinity;

	/** The component's MeshData */
	public MeshData Data {
		get {
			return data;
		}
		set {
			// Reassigning the same object does nothing, so no listener is added twice and
			// onDataChanged is not raised; null removes the listener but leaves the old meshes on
			// both components.
			if (!object.ReferenceEquals(value, data)) {
				UnregisterMeshDataListener();
				geometryChanged = false;
				// No delayed refresh is still owed for the old data; new data gives the collider
				// its mesh at once.
				needsColliderRefresh = false;
				data = value;
				if (data != null) {
					mf.sharedMesh = data.GetMesh();
					mc.sharedMesh = data.GetMesh();
				}
				RegisterMeshDataListener();
				onDataChanged.Invoke();
			}
		}
	}

	/** Proxy to the MeshFilter component */
	public MeshFilter MeshFilter {
		get {
			if (object.ReferenceEquals(mf, null)) {
				mf = GetComponent<MeshFilter>();
			}
			return mf;
		}
	}

	/** Proxy to the MeshCollider component */
	public MeshCollider Collider {
		get {
			if (object.ReferenceEquals(mc, null)) {
				mc = GetComponent<MeshCollider>();
			}
			return mc;
		}
	}

	void Awake() {
		mf = GetComponent<MeshFilter>();
		mc = GetComponent<MeshCollider>();

		RegisterMeshDataListener();
	}

	void OnDestroy() {
		UnregisterMeshDataListener();
	}
	
	void RegisterMeshDataListener() {
		if (data != null) {
			data.onGeometryChanged.AddListener(OnGeometryChanged);
		}
	}
	
	void UnregisterMeshDataListener() {
		if (data != null) {
			data.onGeometryChanged.RemoveListener(OnGeometryChanged);
		}
	}
	
	void OnGeometryChanged() {
		geometryChanged = true;
	}
	
	void LateUpdate() {
		if (geometryChanged) {
			geometryChanged = false;
			
			Mesh mesh = data.GetMesh();
			if (recalculateNormalsOnGeometryChange) {
				mesh.RecalculateNormals();
			}
			// Passing false keeps the CPU copy readable, so later edits to the MeshData mesh still
			// work.
			mesh.UploadMeshData(false);

			needsColliderRefresh = true;
			lastChangeRealTime = Time.realtimeSinceStartup;
			
			onGeometryChanged.Invoke();
		}
		// The delay is in unscaled real time and each new change restarts it: with 0.5, a change
		// at 10.0 s refreshes on the first frame after 10.5 s; while a mouse button is held, the
		// refresh keeps waiting.
		if (needsColliderRefresh && Time.realtimeSinceStartup - lastChangeRealTime > refreshColliderDelay) {
			if (!dontRefreshWhileDragging || !IsAnyMouseButtonDown()) {
				RefreshCollider();
			}
		}
	}

	private bool IsAnyMouseButtonDown() {
		return Input.GetKey(KeyCode.Mouse0)
				|| Input.GetKey(KeyCode.Mouse1)
				|| Input.GetKey(KeyCode.Mouse2)
				|| Input.GetKey(KeyCode.Mouse3)
				|| Input.GetKey(KeyCode.Mouse4)
				|| Input.GetKey(KeyCode.Mouse5)
				|| Input.GetKey(KeyCode.Mouse6);
	}

	
	public void RefreshCollider() {
		// Clearing first makes the collider rebuild from the mesh even though the same object is
		// reassigned.
		mc.sharedMesh = null;
		mc.sharedMesh = data.GetMesh();
		needsColliderRefresh = false;
	}
	
}
