/*
 * Draws editor gizmo wireframes (lines, arcs, boxes, cylinders, circles and prefab meshes) through
 * Unity's Gizmos API, using the current Gizmos.color. Most methods take a Transform as the local
 * space and map local points to world space with it, treating a null Transform as world space.
 * DrawWireCube and DrawPrefab call into their Transform without a null check, and DrawWireCylinder
 * takes world points directly. Arcs and circles are approximated by straight chords whose count
 * comes from a segment-count argument. DrawPrefab swaps Gizmos.matrix for each mesh and restores
 * it at the end.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;

namespace Pulp {
	public static class GizmosUtils {
		public static void DrawLine(Transform space, Segment2D segment) {
			DrawLine(space, (Vector3) segment.start, (Vector3) segment.end);
		}
		
		public static void DrawLines(Transform space, IEnumerable<Segment2D> segments) {
			// A null collection draws nothing.
			if (segments == null) { return; }
			
			foreach (var segment in segments) {
				DrawLine(space, segment);
			}
		}
		
		public static void DrawArc(Transform space, Arc2D arc, int circleSegments) {
			// Chord step for a full circle: with 100 segments each step is 2π/100 ≈ 0.063 rad, so
			// a quarter arc gets about 25 chords. With 0 segments the step is infinite, the loop
			// is skipped and one chord joins the ends.
			float segmentAngle = (2f * Mathf.PI) / circleSegments;
			float startAngle = arc.StartAngleRad;
			// An end angle below the start means the arc wraps past 2π; adding 2π lets the loop
			// walk upward. For example, start 3π/2 and end π/2 becomes a sweep from 3π/2 to 5π/2.
			float endAngle = arc.EndAngleRad; if (endAngle < startAngle) { endAngle += 2f * Mathf.PI; }
			
			Matrix4x4 transformMatrix = space != null ? space.localToWorldMatrix : Matrix4x4.identity;
			
			Vector2 point = arc.circle.GetPointAtAngle(startAngle);
			Vector3 startPoint = transformMatrix.MultiplyPoint(new Vector3(point.x, point.y, 0f));
			
			// The loop stops strictly before endAngle, so the last, usually shorter, chord is
			// drawn after it to land exactly on the arc's end point.
			for (float angle = startAngle + segmentAngle; angle < endAngle; angle += segmentAngle) {
				// Draw a line using the start and end vectors
				
				point = arc.circle.GetPointAtAngle(angle);
				var endPoint = transformMatrix.MultiplyPoint(new Vector3(point.x, point.y, 0f));
				Gizmos.DrawLine(startPoint, endPoint);
				
				startPoint = endPoint;
			}
			
			// Closing chord from the last loop point to the exact end; if the loop never ran, this
			// is the single chord from start to end.
			point = arc.circle.GetPointAtAngle(endAngle);
			{
				var endPoint = transformMatrix.MultiplyPoint(new Vector3(point.x, point.y, 0f));
				Gizmos.DrawLine(startPoint, endPoint);
			}
		}

		public static void DrawLine(Transform space, Vector3 p1, Vector3 p2) {
			if (space != null) {
				p1 = space.TransformPoint(p1);
				p2 = space.TransformPoint(p2);
			}

			Gizmos.DrawLine(p1,p2);
		}

		/// <summary>
		/// Bounds are read in t's local space and each of the eight corners is transformed
		/// separately, so t's rotation and scale show in the box; t must not be null.
		/// </summary>
		public static void DrawWireCube(Transform t, Bounds bounds) {
			Vector3 p = bounds.min;
			Vector3 s = bounds.max;

			Vector3 p1 = t.TransformPoint(p.x,p.y,p.z);
			Vector3 p2 = t.TransformPoint(p.x,p.y,s.z);
			Vector3 p3 = t.TransformPoint(p.x,s.y,p.z);
			Vector3 p4 = t.TransformPoint(p.x,s.y,s.z);
			Vector3 p5 = t.TransformPoint(s.x,p.y,p.z);
			Vector3 p6 = t.TransformPoint(s.x,p.y,s.z);
			Vector3 p7 = t.TransformPoint(s.x,s.y,p.z);
			Vector3 p8 = t.TransformPoint(s.x,s.y,s.z);

			// Four edges along local X, then four along Y, then four along Z; each pair differs in
			// one coordinate only.
			Gizmos.DrawLine(p1, p5);
			Gizmos.DrawLine(p2, p6);
			Gizmos.DrawLine(p3, p7);
			Gizmos.DrawLine(p4, p8);

			Gizmos.DrawLine(p1, p3);
			Gizmos.DrawLine(p2, p4);
			Gizmos.DrawLine(p5, p7);
			Gizmos.DrawLine(p6, p8);

			Gizmos.DrawLine(p1, p2);
			Gizmos.DrawLine(p3, p4);
			Gizmos.DrawLine(p5, p6);
			Gizmos.DrawLine(p7, p8);
		}
		
		/// <summary>
		/// Works in world space with both rims in a plane parallel to XZ around c1 and c2, whatever
		/// the direction from c1 to c2. Fewer than 3 segments is raised to 3.
		/// </summary>
		public static void DrawWireCylinder(Vector3 c1, Vector3 c2, float radius, int segmentCount) {
			if (segmentCount < 3) { segmentCount = 3; }
			
			var offset = new Vector3(radius * Mathf.Cos(0f), 0f, radius * Mathf.Sin(0f));
			var b1 = c1;
			var t1 = c1 + offset;
			var b2 = c2;
			var t2 = c2 + offset;

			Gizmos.DrawLine(t1, t2);
			// The first rim points are kept so each ring can be closed after the loop.
			var f1 = t1;
			var f2 = t2;

			float totalAngle = (2f * Mathf.PI);
			float deltaAngle = totalAngle / segmentCount;
			
			float a = deltaAngle;
			// Draws segmentCount - 1 chords on each rim plus a side line at each new point. With 4
			// segments the points sit at 0, π/2, π and 3π/2, and the two lines after the loop
			// close both rims.
			for (int i = 1; i < segmentCount; i++, a += deltaAngle) {
				offset.Set(radius * Mathf.Cos(a), 0f, radius * Mathf.Sin(a));
				
				b1 = t1;
				b2 = t2;
				t1 = c1 + offset;
				t2 = c2 + offset;

				Gizmos.DrawLine(b1, t1);
				Gizmos.DrawLine(t1, t2);
				Gizmos.DrawLine(b2, t2);
			}

			Gizmos.DrawLine(t1, f1);
			Gizmos.DrawLine(t2, f2);
		}

		//Edit: center and up and right are relative to given space
		public static void DrawWireCircle(Transform space, Vector3 center, Vector3 right, Vector3 up, float radius, int segmentCount) {
			if (segmentCount < 3) { segmentCount = 3; }
			
			float deltaAngle = (2f * Mathf.PI) / segmentCount;

			var matrix = space != null ? space.localToWorldMatrix : Matrix4x4.identity;

			// Starts at angle 0 and walks the angles downward. With 3 segments it draws
			// 0→240°→120°→0, and i = 0 returns to angle 0 to close the ring.
			var last = matrix.MultiplyPoint(center + radius * right);
			for (int i = segmentCount - 1; i >= 0; i--) {
				float endAngle = i * deltaAngle;
				
				// The full Vector3 keeps the Z of center and of the axes before transforming.
				var newPosition = center + radius * (Mathf.Cos(endAngle) * right + Mathf.Sin(endAngle) * up);
				newPosition = matrix.MultiplyPoint(newPosition);
				
				Gizmos.DrawLine(last, newPosition);
				last = newPosition;
			}
		}
		
		public static void DrawSolidPrefab(Transform transform, GameObject prefab) {
			DrawPrefab(transform, prefab, false);
		}
		
		public static void DrawWirePrefab(Transform transform, GameObject prefab) {
			DrawPrefab(transform, prefab, true);
		}
		
		/// <summary>
		/// Draws every mesh under the prefab as if the prefab root were placed at transform. b maps
		/// prefab world space into the root's local space and a maps that into this transform's
		/// world space.
		/// </summary>
		public static void DrawPrefab(Transform transform, GameObject prefab, bool wire) {
			if (prefab == null) { return; }
			
			var original = Gizmos.matrix;
			
			var a = transform.localToWorldMatrix;
			var b = prefab.transform.worldToLocalMatrix;
			var ab = a * b;
			
			// Only MeshRenderers with a MeshFilter and SkinnedMeshRenderers give a mesh; other
			// renderers are skipped.
			foreach (var renderer in prefab.GetComponentsInChildren<Renderer>()) {
				Mesh mesh = null;
				
				if (renderer is MeshRenderer) {
					var mf = renderer.GetComponent<MeshFilter>();
					if (mf != null) {
						mesh = mf.sharedMesh;
					}
				}
				else if (renderer is SkinnedMeshRenderer smr) {
					mesh = smr.sharedMesh;
				}
				
				if (mesh != null) {
					var c = renderer.transform;
					
					// Chains renderer local → prefab world → root local → target world, so child
					// offsets inside the prefab are kept.
					var m = ab * c.localToWorldMatrix;
					Gizmos.matrix = m;
					
					if (wire) { Gizmos.DrawWireMesh(mesh); }
					else { Gizmos.DrawMesh(mesh); }
				}
			}
			
			// Restoring the matrix keeps later gizmo calls from inheriting the last mesh's
			// transform.
			Gizmos.matrix = original;
		}
	}
}
