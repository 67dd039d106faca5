/*
 * Holds an editable RoundShape2D and an optional RoundShape2DAsset, copies between them on
 * request, and draws the shape as scene gizmos. Load and save copy with CopyFrom into the existing
 * target instance, creating it when it is null. OnDrawGizmos and OnDrawGizmosSelected both lead to
 * DrawGizmos, depending on drawGizmos. DrawGizmos uses this object's transform as the local space
 * for GizmosUtils. Nodes, links, link centers of mass, capsule side segments and contours are each
 * toggled and colored by public fields.
 */
using UnityEngine;


namespace Pulp {
	public class RoundShape2DEditor : MonoBehaviour {
		
		[Header("Shape")]
		[SerializeField] private RoundShape2DAsset shapeAsset;
		/// <summary>
		/// Initialized so the component has a shape instance before any load.
		/// </summary>
		[SerializeField] private RoundShape2D shape = new RoundShape2D();

		[Header("Debug")]
		public DrawGizmosMode drawGizmos = DrawGizmosMode.Always;
			/// <summary>
			/// Chord count passed on for node circles and contour arcs.
			/// </summary>
			public int circleSegments = 100;
			
			public bool drawNodes = true;
			public Color nodesGizmosColor = Color.yellow;
			
			public bool drawLinks = true;
			public Color linksGizmosColor = Color.magenta;
			public bool drawLinksCenterOfMass = true;
			public Color linksCenterOfMassGizmosColor = Color.magenta;
			public float linksCenterOfMassRadius = 1f;
			
			public bool drawSegments = true;
			public Color segmentsGizmosColor = Color.yellow;
			
			public bool drawContour = true;
			public Color contourGizmosColor = new Color(1f, 0.5f, 0f, 1f);
		
		public RoundShape2D Shape { get { return shape; } set { shape = value; } }
		public RoundShape2DAsset ShapeAsset { get { return shapeAsset; } set { shapeAsset = value; } }
		
		private void CopyShape(RoundShape2D source, RoundShape2D target) {
			target.CopyFrom(source);
		}
		
		public void LoadFromAsset() {
			// When there is no asset or the asset has no shape, the local shape becomes null and
			// DrawGizmos draws nothing.
			if (shapeAsset != null && shapeAsset.Shape != null) {
				if (shape == null) { shape = new RoundShape2D(); }
				CopyShape(shapeAsset.Shape, shape);
			}
			else {
				shape = null;
			}
		}
		
		public void SaveToAsset() {
			// Does nothing when either side is null; an existing asset shape is overwritten in
			// place.
			if (shapeAsset != null && shape != null) {
				if (shapeAsset.Shape == null) { shapeAsset.Shape = new RoundShape2D(); }
				CopyShape(shape, shapeAsset.Shape);
			}
		}
		
		private void OnDrawGizmos() {
			// In Never mode neither callback draws.
			if (drawGizmos == DrawGizmosMode.Always) {
				DrawGizmos();
			}
		}
		
		private void OnDrawGizmosSelected() {
			if (drawGizmos == DrawGizmosMode.IfSelected) {
				DrawGizmos();
			}
		}
		
		private void DrawGizmos() {
			if (shape == null) { return; }
			
			Gizmos.color = nodesGizmosColor;

			Transform space = transform;
			// Local X and Y axes, so node circles lie in the transform's local XY plane, matching
			// the 2D shape.
			Vector3 right = Vector3.right;
			Vector3 up = Vector3.up;

			if (drawNodes) {
				foreach (var node in shape.Nodes) {
					GizmosUtils.DrawWireCircle(space, node.center, right, up, node.radius, circleSegments);
				}
			}
			
			if (drawLinks || drawSegments) {
				foreach (var link in shape.Links) {
					// Links whose nodes cannot be resolved are skipped for every drawing option.
					if (!shape.TryFindLinkNodes(link, out var n1, out var n2)) { continue; }
					
					if (drawLinks || drawLinksCenterOfMass) {
						// Transformed once so the link line and its center-of-mass sphere share
						// world points.
						var n1Point = space.TransformPoint(n1.center);
						var n2Point = space.TransformPoint(n2.center);
						
						if (drawLinks) {
							Gizmos.color = linksGizmosColor;
							Gizmos.DrawLine(n1Point, n2Point);
						}
						
						if (drawLinksCenterOfMass) {
							Gizmos.color = linksCenterOfMassGizmosColor;
							// centerOfMass is a lerp factor from n1 (0) to n2 (1); 0.25 puts the
							// sphere a quarter of the way from n1.
							Gizmos.DrawSphere(Vector3.Lerp(n1Point, n2Point, link.centerOfMass), linksCenterOfMassRadius);
						}
					}
					
					if (drawSegments) {
						var circle1 = n1.ToCircle();
						var circle2 = n2.ToCircle();
						
						// Side segments are drawn only when GetCapsuleSegments returns true; they
						// are in local space and transformed by DrawLine.
						if (Shape2DUtils.GetCapsuleSegments(circle1, circle2, out var s1, out var s2)) {
							Gizmos.color = segmentsGizmosColor;
							GizmosUtils.DrawLine(space, s1);
							GizmosUtils.DrawLine(space, s2);
						}
					}
				}
			}
			
			if (drawContour) {
				// Contours are regenerated on every gizmo pass.
				var contours = shape.GenerateContours();
				Gizmos.color = contourGizmosColor;
				
				// Node contours are drawn as arcs; link contours are segment lists for each side.
				foreach (var list in contours.nodesContours.Values) {
					for (int i = list.Count - 1; i >= 0; i--) {
						DrawGizmoArc(space, list[i]);
					}
				}
				
				foreach (var linkContours in contours.linksContours.Values) {
					GizmosUtils.DrawLines(space, linkContours.leftContours);
					GizmosUtils.DrawLines(space, linkContours.rightContours);
				}
			}
		}
		
		private void DrawGizmoArc(Transform space, Arc2D arc) {
			GizmosUtils.DrawArc(space, arc, circleSegments);
		}
		
		public enum DrawGizmosMode { Never, IfSelected, Always }
	}
}
