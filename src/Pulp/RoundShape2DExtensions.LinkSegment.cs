namespace Pulp {
	public static partial class RoundShape2DExtensions {
		/// <summary>
		/// The segment from the link's first node center to its second; false for a null link or
		/// one whose nodes are not found.
		/// </summary>
		public static bool TryGetLinkSegment(this RoundShape2D shape, RoundShape2D.Link link, out Segment2D segment) {
			if (link != null && RoundShape2DLinkData.TryCreate(shape, link, out var linkData)) {
				segment = linkData.Segment;
				return true;
			}
			
			segment = default(Segment2D);
			return false;
		}
	}
}
