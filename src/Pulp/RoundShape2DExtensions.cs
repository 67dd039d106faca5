/*
 * Extension methods that give a RoundShape2D's node radii, link lengths and parent/child link
 * angles min/max ranges, and pull the shape back inside them. Initialize methods set each range to
 * the current value, or to an open range when the value cannot be measured. Expand methods widen
 * ranges to include the current value. Apply methods correct out-of-range values. Link correction
 * is iterative: each pass turns angle violations into link rotations, converts them into per-node
 * weighted translations and applies them, then does the same for length violations. Passes stop
 * once one changes nothing or maxIterations runs out.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Pulp {
	public static partial class RoundShape2DExtensions {
		public static void InitializeAllConstraints(this RoundShape2D shape) {
			InitializeNodeRadiusConstraints(shape);
			InitializeLinkLengthConstraints(shape);
			InitializeAngularConstraints(shape);
		}
		
		public static void InitializeNodeRadiusConstraints(this RoundShape2D shape) {
			var nodes = shape.Nodes;

			for (int i = nodes.Count - 1; i >= 0; i--) {
				var node = nodes[i];
				// Setting min and max to the current radius freezes it.
				node.minRadius = node.maxRadius = node.radius;
			}
		}
		
		public static void InitializeLinkLengthConstraints(this RoundShape2D shape) {
			var links = shape.Links;

			for (int i = links.Count - 1; i >= 0; i--) {
				var link = links[i];
				// Links whose nodes resolve get their current length as a fixed range; the others
				// get the open range 0 to infinity.
				if (TryGetLinkLength(shape, link, out var length)) {
					link.minLength = link.maxLength = length;
				}
				else {
					link.minLength = 0f;
					link.maxLength = float.PositiveInfinity;
				}
			}
		}
		
		public static void InitializeAngularConstraints(this RoundShape2D shape) {
			var constraints = shape.AngularConstaints;
			
			for (int i = constraints.Count - 1; i >= 0; i--) {
				var constraint = constraints[i];
				if (TryGetLinksAngle(shape, constraint.parentLink, constraint.childLink, out var angle)) {
					constraint.minAngle = constraint.maxAngle = angle;
				}
				else {
					// When the angle cannot be measured, the full -180 to 180 degree range is
					// used.
					constraint.minAngle = -180f;
					constraint.maxAngle = 180f;
				}
			}
		}

		public static void ExpandAllConstraints(this RoundShape2D shape) {
			ExpandNodeRadiusConstraints(shape);
			ExpandLinkLengthConstraints(shape);
			ExpandAngularConstraints(shape);
		}
		
		public static void ExpandNodeRadiusConstraints(this RoundShape2D shape) {
			var nodes = shape.Nodes;

			for (int i = nodes.Count - 1; i >= 0; i--) {
				var node = nodes[i];
				// Ranges only widen: [2, 3] with radius 4 becomes [2, 4].
				if (node.minRadius > node.radius) { node.minRadius = node.radius; }
				if (node.maxRadius < node.radius) { node.maxRadius = node.radius; }
			}
		}
		
		public static void ExpandLinkLengthConstraints(this RoundShape2D shape) {
			var links = shape.Links;

			for (int i = links.Count - 1; i >= 0; i--) {
				var link = links[i];
				// Links that cannot be measured keep their range untouched.
				if (!TryGetLinkLength(shape, link, out var length)) { continue; }
				
				if (link.minLength > length) { link.minLength = length; }
				if (link.maxLength < length) { link.maxLength = length; }
			}
		}
		
		public static void ExpandAngularConstraints(this RoundShape2D shape) {
			var constraints = shape.AngularConstaints;
			
			for (int i = constraints.Count - 1; i >= 0; i--) {
				var constraint = constraints[i];
				if (TryGetLinksAngle(shape, constraint.parentLink, constraint.childLink, out var angle)) {
					if (constraint.minAngle > angle) { constraint.minAngle = angle; }
					if (constraint.maxAngle < angle) { constraint.maxAngle = angle; }
				}
			}
		}
		
		public static bool ApplyConstraints(this RoundShape2D shape, int maxIterations, float maxDegreesPerIteration) {
			bool changes = ApplyNodeRadiusConstraints(shape);
			// `|=` still calls the link pass when radii already changed.
			changes |= ApplyLinkConstraints(shape, maxIterations, maxDegreesPerIteration);
			
			return changes;
		}
		
		public static bool ApplyNodeRadiusConstraints(this RoundShape2D shape) {
			bool changes = false;
			var nodes = shape.Nodes;

			for (int i = nodes.Count - 1; i >= 0; i--) {
				var node = nodes[i];
				
				if (node.radius < node.minRadius) {
					// Handles an inverted range (min above max) when the radius is below min and
					// above max by taking the midpoint: min 5, max 1, radius 2 gives 3.
					if (node.radius > node.maxRadius) { node.radius = 0.5f * (node.minRadius + node.maxRadius); }
					else { node.radius = node.minRadius; }
					
					changes = true;
				}
				else if (node.radius > node.maxRadius) {
					node.radius = node.maxRadius;
					changes = true;
				}
			}
			
			return changes;
		}
		
		public static bool ApplyLinkConstraints(this RoundShape2D shape, int maxIterations, float maxRotationDegreesPerIteration) {
			var hierarchy = new RoundShape2DNodesHierarchy(shape);
			
			// Links are keyed by name; unnamed or unresolvable links are left out, so angular
			// constraints naming them are skipped. A duplicate name makes Dictionary.Add throw.
			var links = new Dictionary<string, RoundShape2DLinkData>();
			foreach (var link in shape.Links) {
				if (string.IsNullOrEmpty(link.name)) { continue; }
				if (!shape.TryFindLinkNodes(link, out var n1, out var n2)) { continue; }
				
				links.Add(link.name, new RoundShape2DLinkData(link, n1, n2));
			}
			
			var angularConstraints = shape.AngularConstaints;
			
			// Accumulators are created once and reused across passes.
			var linkRotations = new Dictionary<RoundShape2D.Link, WeightedFloat>();
			var nodeTranslations = new Dictionary<RoundShape2D.Node, WeightedVector2>();

			bool anyChange = false, hasChanges = true;
			// A maxIterations of 0 or less runs no pass and returns false.
			for (int i = maxIterations; hasChanges && i > 0; i--) {
				hasChanges = false;
				
				if (CalculateAngularConstraintsRotations(angularConstraints, links, linkRotations) > 0) {
					hasChanges = true;
					
					foreach (var kvp in linkRotations) {
						var r = kvp.Value;
						
						if (r.totalWeight > 0f) {
							var link = links[kvp.Key.name];
							
							// Caps each pass's turn: a wanted 30° with a 5° limit turns 5° now and
							// leaves the rest to later passes.
							float angle = Mathf.Clamp(r.value, -maxRotationDegreesPerIteration, maxRotationDegreesPerIteration);
							ConvertLinkRotationIntoNodesTranslation(shape, link, angle, hierarchy, nodeTranslations);
						}
						
						r.Reset(0f);
					}
					
					// Rotations are applied before the length pass, so lengths are measured on the
					// rotated shape.
					ApplyAndClearNodeTranslations(shape, nodeTranslations);
				}

				if (CalculateLengthConstraintsTranslations(shape, links.Values, nodeTranslations) > 0) {
					hasChanges = true;
					ApplyAndClearNodeTranslations(shape, nodeTranslations);
				}
				
				anyChange |= hasChanges;
			}
			
			return anyChange;
		}
		
		/// <summary>
		/// For each link outside its length range, scales the segment about its centerOfMass point
		/// to the nearest bound and adds the node moves as influences. Returns the number of
		/// violating links. Example: n1 (0,0), n2 (4,0), centerOfMass 0.5, max 2 gives center (2,0)
		/// and delta (2,0), so n1 moves to (1,0) and n2 to (3,0).
		/// </summary>
		private static int CalculateLengthConstraintsTranslations(RoundShape2D shape, IEnumerable<RoundShape2DLinkData> links, IDictionary<RoundShape2D.Node, WeightedVector2> translations) {
			int dataCount = 0;
			
			foreach (var link in links) {
				var segment = link.Segment;
				
				var delta = segment.Delta;
				float initialLength = delta.magnitude;
				
				float desiredLength = initialLength;
				if (initialLength < link.link.minLength) {
					desiredLength = link.link.minLength;
				}
				else if (initialLength > link.link.maxLength) {
					desiredLength = link.link.maxLength;
				}
				else {
					continue;
				}
				
				// A zero-length segment has no direction to scale, so +Y is used and the nodes are
				// pushed apart vertically.
				if (initialLength == 0f) {
					delta = Vector2.up;
					initialLength = 1f;
				}

				var n1 = link.n1;
				var n2 = link.n2;

				float cutRatio = link.link.centerOfMass;
				var rotationCenter = Vector2.LerpUnclamped(segment.start, segment.end, cutRatio);
				delta *= desiredLength / initialLength;

				var t1 = rotationCenter - cutRatio * delta;
				var t2 = rotationCenter + (1f - cutRatio) * delta;

				AddTranslationInfluence(shape, translations, n1, t1 - n1.center);
				AddTranslationInfluence(shape, translations, n2, t2 - n2.center);
				
				dataCount++;
			}
			
			return dataCount;
		}
		
		/// <summary>
		/// Measures the signed angle from the parent to the child segment and splits the correction
		/// by moveParentRatio. The parent turns the opposite way, which also closes the gap.
		/// Example: angle 50, max 40 gives correction -10 and weight 3; with ratio 0.5 the parent
		/// gets +5 and the child -5. Weight grows with the error, so larger violations count more
		/// on a shared link.
		/// </summary>
		private static int CalculateAngularConstraintsRotations(List<RoundShape2D.AngularConstraint> angularConstraints, IDictionary<string, RoundShape2DLinkData> links, IDictionary<RoundShape2D.Link, WeightedFloat> rotations) {
			int dataCount = 0;
			
			for (int i = angularConstraints.Count - 1; i >= 0; i--) {
				var constraint = angularConstraints[i];
				
				if (!links.TryGetValue(constraint.parentLink, out var linkData1)) { continue; }
				if (!links.TryGetValue(constraint.childLink, out var linkData2)) { continue; }
				
				float angle = GetSignedAngle(linkData1.Segment, linkData2.Segment);
				
				float wantedAngle = angle;
				if (angle < constraint.minAngle) {
					wantedAngle = constraint.minAngle;
				}
				else if (angle > constraint.maxAngle) {
					wantedAngle = constraint.maxAngle;
				}
				else {
					continue;
				}
				
				float correctAngle = wantedAngle - angle;
				float weight = 1f + 0.2f * Mathf.Abs(correctAngle);
				
				var r1 = GetLinkRotation(rotations, linkData1.link);
				var r2 = GetLinkRotation(rotations, linkData2.link);
				
				r1.InfluenceToward(-constraint.moveParentRatio * correctAngle, weight);
				r2.InfluenceToward((1f - constraint.moveParentRatio) * correctAngle, weight);
				
				dataCount++;
			}
			
			return dataCount;
		}
		
		private static WeightedFloat GetLinkRotation(IDictionary<RoundShape2D.Link, WeightedFloat> rotations, RoundShape2D.Link link) {
			if (!rotations.TryGetValue(link, out var result)) {
				// Created lazily with zero value and weight.
				rotations.Add(link, result = new WeightedFloat(value: 0f, totalWeight: 0f));
			}
			
			return result;
		}
		
		/// <summary>
		/// Rotates only the link's two end nodes about its centerOfMass point, expressed as
		/// translation influences.
		/// </summary>
		private static void ConvertLinkRotationIntoNodesTranslation(RoundShape2D shape, RoundShape2DLinkData ld, float angle, RoundShape2DNodesHierarchy hierarchy, IDictionary<RoundShape2D.Node, WeightedVector2> translations) {
			float cutRatio = ld.link.centerOfMass;
			var rotationCenter = Vector2.Lerp(ld.n1.center, ld.n2.center, cutRatio);
			
			AddRotationInfluence(shape, translations, ld.n1, rotationCenter, angle);
			AddRotationInfluence(shape, translations, ld.n2, rotationCenter, angle);
		}
		
		public static void AddRotationInfluence(this RoundShape2D shape, IDictionary<RoundShape2D.Node, WeightedVector2> translations, RoundShape2D.Node node, Vector2 rotationCenter, float angle, float weight = 1f) {
			var rotated = MathUtils.RotatedOfDegreesAround(node.center, rotationCenter, angle);
			AddTranslationInfluence(shape, translations, node, rotated - node.center, weight);
		}

		public static void AddTranslationInfluence(this RoundShape2D shape, IDictionary<RoundShape2D.Node, WeightedVector2> translations, RoundShape2D.Node node, Vector2 translation, float weight = 1f) {
			// Influences with zero or negative weight are ignored.
			if (weight <= 0f) { return; }
			
			if (!translations.TryGetValue(node, out var node2Translation)) {
				translations.Add(node, node2Translation = new WeightedVector2());
			}
			
			node2Translation.InfluenceToward(translation, weight);
		}

		/// <summary>
		/// Adds each averaged translation to its node and zeroes the entry so it can be reused; the
		/// dictionary keeps its keys.
		/// </summary>
		public static void ApplyAndClearNodeTranslations(this RoundShape2D shape, IDictionary<RoundShape2D.Node, WeightedVector2> translations) {
			foreach (var kvp in translations) {
				var t = kvp.Value;
				kvp.Key.center += t.value;
				t.Set(Vector2.zero, 0f);
			}
		}

		#region Link Stuff...
		public static bool TryGetLinkSegment(this RoundShape2D shape, string linkName, out Segment2D segment) {
			return TryGetLinkSegment(shape, shape.FindLink(linkName), out segment);
		}
		
		public static bool TryGetLinkLength(this RoundShape2D shape, RoundShape2D.Link link, out float length) {
			if (TryGetLinkSegment(shape, link, out var segment)) {
				length = segment.Length;
				return true;
			}
			
			// An unresolved link reports length 0; callers must check the return value.
			length = 0f;
			return false;
		}
		
		public static bool TryGetLinksAngle(this RoundShape2D shape, string parentLink, string childLink, out float angle) {
			return TryGetLinksAngle(shape, shape.FindLink(parentLink), shape.FindLink(childLink), out angle);
		}
		
		public static bool TryGetLinksAngle(this RoundShape2D shape, RoundShape2D.Link parentLink, RoundShape2D.Link childLink, out float angle) {
			// angle stays 0 on every failure path.
			angle = 0f;
			if (parentLink == null || childLink == null) { return false; }
			
			if (!TryGetLinkSegment(shape, parentLink, out var segment1)) { return false; }
			if (!TryGetLinkSegment(shape, childLink, out var segment2)) { return false; }
			
			angle = GetSignedAngle(segment1, segment2);
			
			return true;
		}
		
		public static float GetSignedAngle(Segment2D s1, Segment2D s2) {
			// Only the segments' deltas are used, so their positions do not affect the angle.
			return MathUtils.SignedAngleDeg(s1.Delta, s2.Delta);
		}
		#endregion
		
		#region Shape Operation Stuff...
		public static RoundShape2DNodesHierarchy CreateNodesHierarchy(this RoundShape2D shape) {
			return new RoundShape2DNodesHierarchy(shape);
		}

		/// <summary>
		/// Moves the node and every descendant the hierarchy reports by the same delta.
		/// </summary>
		public static void TranslateNodeAndChildren(this RoundShape2DNodesHierarchy shapeHierarchy, RoundShape2D.Node node, Vector2 delta) {
			shapeHierarchy.ExecuteOnNodeAndItsDescendants(node, (n) => {
				n.center += delta;
			});
		}

		/// <summary>
		/// Takes radians, unlike the degree-based constraint code above.
		/// </summary>
		public static void RotateNodeAndChildren(this RoundShape2DNodesHierarchy shapeHierarchy, RoundShape2D.Node node, Vector2 rotationCenter, float angleInRadians) {
			shapeHierarchy.ExecuteOnNodeAndItsDescendants(node, (n) => {
				ApplyRotation(n, rotationCenter, angleInRadians);
			});
		}
		
		private static void ApplyRotation(RoundShape2D.Node target, Vector2 rotationCenter, float angleInRadians) {
			var vector = target.center - rotationCenter;
			
			vector = MathUtils.RotatedOfRadians(vector, angleInRadians);

			target.center = rotationCenter + vector;
		}
		#endregion
	}
}
