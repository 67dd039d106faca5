/*
 * Edits a VertexPath with pointer input. A press raycasts the listed meshes and snaps to the
 * nearest corner of the hit triangle. It then grabs the nearest key point within the grab radius,
 * inserts a key point into the nearest segment within that radius, or appends one at the end.
 * Dragging moves the selected key point to the vertex under the pointer on the same mesh. Update
 * handles the delete and cancel buttons. Once the path has points, presses on any other mesh
 * deselect instead of editing.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class VertexPathEditor : MonoBehaviour, IDragHandler, IPointerDownHandler, IPointerUpHandler {

	[Header("Target")]
	public List<EditableMesh> meshes;
	public VertexPath path;

	[Header("Parameters")]
	[SerializeField]
	private float grabRadius = 0.5f;
	public string cancelInputAxis = "Cancel";
	public string deleteInputAxis = "Delete";

	private bool dragging;
	/// <summary>
	/// True when the last press created the selected point, which lets cancel remove it.
	/// </summary>
	private bool newPoint;

	/// <summary>
	/// The key vertex before it was grabbed, restored by cancel.
	/// </summary>
	private VertexData initialPosition;

	[Header("Events")]
	public FloatEvent onGrabRadiusChange = new FloatEvent();
	public IntEvent onSelectedIndexChange = new IntEvent();

	/// <summary>
	/// -1 means no key point is selected.
	/// </summary>
	private int selectedIndex = -1;

	public float GrabRadius {
		get { return grabRadius; }
		set {
			if (value < 0f) {
				value = 0f;
			}
			if (value != grabRadius) {
				grabRadius = value;
				onGrabRadiusChange.Invoke(value);
			}
		}
	}

	public int SelectedIndex {
		get { return selectedIndex; }
		private set {
			if (value != selectedIndex) {
				selectedIndex = value;
				onSelectedIndexChange.Invoke(value);
			}
		}
	}

	public void OnPointerDown(PointerEventData evt) {
		if (path == null) {
			return;
		}
		dragging = false;
		newPoint = false;

		Vector3 hitPoint;
		EditableMesh hitMesh;
		VertexData hitVertex;
		// && binds tighter than ||, so this deselects on a miss, or on a hit on another mesh while
		// the path already has points.
		if (!Raycast(evt, out hitPoint, out hitMesh, out hitVertex) || path.KeyPointsCount > 0 && path.Target != hitMesh) {
			SelectedIndex = -1;
			return;
		}

		path.Target = hitMesh;
		// Distances are measured in world space, where the scaled grab radius applies.
		Vector3 worldPosition = hitMesh.transform.TransformPoint(hitPoint);
		Vector3 scale = hitMesh.transform.lossyScale;
		// The radius grows with the mesh's largest scale axis. For example, 0.5 at scale (2, 1, 1)
		// becomes 1.0.
		float adjustedGrabRadius = grabRadius * Mathf.Max(scale.x, scale.y, scale.z);

		Vector3[] vertices = hitMesh.Data.Vertices;
		int foundIndex = -1;
		// Starting from the squared radius lets only points inside the radius win, and squared
		// distances avoid square roots.
		float bestDistance = adjustedGrabRadius * adjustedGrabRadius;
		int count = path.KeyPointsCount;
		for (int i = 0; i < count; i++) {
			Vector3 keyPoint = hitMesh.transform.TransformPoint(vertices[path.GetKeyPoint(i).id]);
			float distance = (keyPoint - worldPosition).sqrMagnitude;
			if (distance < bestDistance) {
				foundIndex = i;
				bestDistance = distance;
			}
		}

		if (foundIndex >= 0) {
			SelectedIndex = foundIndex;
			initialPosition = path.GetKeyPoint(foundIndex);
			// Snaps the grabbed point to the vertex under the pointer at once.
			path.SetKeyPoint(foundIndex, hitVertex);
		} else {
			// Appends by default, which is also the case with fewer than two key points.
			int insertIndex = count;
			if (count >= 2) {
				insertIndex = -1;
				// Walks the open path's segments and measures the perpendicular distance from the
				// press, counting only presses whose projection falls within a segment.
				// insertIndex holds the AllPoints index of the winning segment's end.
				int vertexCount = path.GetAllPointsCount(false);
				IEnumerator<VertexData> enumerator = path.AllPoints.GetEnumerator();
				enumerator.MoveNext();
				Vector3 start = hitMesh.transform.TransformPoint(vertices[enumerator.Current.id]);
				for (int i = 1; enumerator.MoveNext() && i < vertexCount; i++) {
					Vector3 end = hitMesh.transform.TransformPoint(vertices[enumerator.Current.id]);
					Vector3 d = end - start;
					Vector3 n = d.normalized;
					Vector3 v = worldPosition - start;
					float vn = Vector3.Dot(v, n);
					if (vn >= 0f && vn <= d.magnitude) {
						v -= vn * n;
						float distanceSqr = v.sqrMagnitude;
						if (distanceSqr < bestDistance) {
							insertIndex = i;
							bestDistance = distanceSqr;
						}
					}
					start = end;
				}
				if (insertIndex >= 0) {
					IEnumerator<int> indices = path.KeyPointsIndices.GetEnumerator();
					indices.MoveNext();
					bool found = false;
					int keyIndex = 1;
					// Maps the segment end in AllPoints to the first key point at or beyond it, which
					// is the insertion index in key order.
					while (indices.MoveNext()) {
						// For example, with key indices 0, 4 and 7 and a segment end at 5, key
						// index 2 is the first at or beyond it, so the point goes between keys 1
						// and 2.
						if (indices.Current >= insertIndex) {
							insertIndex = keyIndex;
							found = true;
							break;
						}
						keyIndex++;
					}
					if (!found) {
						insertIndex = count;
					}
				} else {
					// No segment lies within the radius, so the point is appended.
					insertIndex = count;
				}
			}
			path.InsertKeyPoint(insertIndex, hitVertex);
			SelectedIndex = insertIndex;
			newPoint = true;
		}

		dragging = true;
	}

	public void OnPointerUp(PointerEventData evt) {
		dragging = false;
	}

	public void OnDrag(PointerEventData evt) {
		// Drags are ignored unless the press selected or created a point.
		if (!dragging || selectedIndex < 0) {
			return;
		}
		Vector3 hitPoint;
		EditableMesh hitMesh;
		VertexData hitVertex;
		// Hits on other meshes are ignored, which keeps the path on its target.
		if (Raycast(evt, out hitPoint, out hitMesh, out hitVertex) && hitMesh == path.Target) {
			path.SetKeyPoint(selectedIndex, hitVertex);
		}
	}

	private void Update() {
		if (selectedIndex < 0) {
			return;
		}
		if (Input.GetButtonDown(deleteInputAxis)) {
			path.RemovePoint(selectedIndex);
			SelectedIndex = -1;
			dragging = false;
		} else if (Input.GetButtonDown(cancelInputAxis)) {
			// Cancel removes a point the last press created, or restores the dragged point's
			// original vertex.
			if (newPoint) {
				path.RemovePoint(selectedIndex);
				SelectedIndex = -1;
				dragging = false;
			} else {
				path.SetKeyPoint(selectedIndex, initialPosition);
				dragging = false;
			}
		}
	}

    /// <summary>
    /// Tests each mesh's MeshCollider and keeps the nearest hit. The point is converted into that
    /// mesh's local space, and the hit triangle's closest corner becomes the hit vertex. It returns
    /// false when no ray is available or nothing is hit. The collider's triangle index is read
    /// against the mesh data's triangle array, so the two are expected to match.
    /// </summary>
    private bool Raycast(PointerEventData evt, out Vector3 localHitPoint, out EditableMesh hitMesh, out VertexData hitVertex) {
        hitMesh = null;
        hitVertex = null;
		localHitPoint = new Vector3();

        Ray ray;
        if (!RenderPanelRaycasterUtils.TryGetRay(evt, out ray)) {
            return false;
        }

		RaycastHit localHit = new RaycastHit();
        float bestDistance = float.PositiveInfinity;
        int count = meshes.Count;
        for (int i = count - 1; i >= 0; i--) {
            EditableMesh m = meshes[i];
            if (m == null) {
                continue;
            }
            MeshCollider collider = m.GetComponent<MeshCollider>();
            RaycastHit localHit1;
            if (collider.Raycast(ray, out localHit1, float.PositiveInfinity)) {
                // A strict comparison while looping from the end means that, on equal distances,
                // the later list entry wins.
                if (localHit1.distance < bestDistance) {
                    hitMesh = m;
                    localHit = localHit1;
                    bestDistance = localHit1.distance;
                }
            }
        }
        if (hitMesh != null) {
            MeshData data = hitMesh.Data;
			Vector3[] vertices = data.Vertices;
			int[] triangles = data.Triangles;
			localHitPoint = hitMesh.transform.InverseTransformPoint(localHit.point);
			int b = 3 * localHit.triangleIndex;
			int t = b + 2;
			int v = triangles[b];
			Vector3 vp = vertices[v] - localHitPoint;
            float squaredDistance = vp.sqrMagnitude;
			for (int i = b + 1; i <= t; i++) {
				int vindex = triangles[i];
				float squaredDistancei = (vertices[vindex] - localHitPoint).sqrMagnitude;
				if (squaredDistancei < squaredDistance) {
					v = vindex;
					squaredDistance = squaredDistancei;
				}
			}
            hitVertex = data.vertexSet[v];
            return true;
        }
        return false;
    }
}
