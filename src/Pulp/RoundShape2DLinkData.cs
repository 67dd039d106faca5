/*
 * Groups a link with its two resolved nodes for the constraint solver. Segment is rebuilt from the
 * nodes' current centers on each access, so it follows node moves made between passes.
 */
using UnityEngine;

namespace Pulp {
	public struct RoundShape2DLinkData {
		public RoundShape2D.Link link;
		public RoundShape2D.Node n1;
		public RoundShape2D.Node n2;

		public RoundShape2DLinkData(RoundShape2D.Link link, RoundShape2D.Node n1, RoundShape2D.Node n2) {
			this.link = link;
			this.n1 = n1;
			this.n2 = n2;
		}
		
		public static bool TryCreate(RoundShape2D shape, RoundShape2D.Link link, out RoundShape2DLinkData result) {
			var found = shape.TryFindLinkNodes(link, out var n1, out var n2);
			result = new RoundShape2DLinkData(link, n1, n2);
			return found;
		}
		
		public Segment2D Segment { get { return new Segment2D(n1.center, n2.center); } }
	}
}
