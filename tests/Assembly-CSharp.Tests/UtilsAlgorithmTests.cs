/*
 * Checks four utility algorithms on small inputs with known answers. A* and reversed A* find costs
 * around a wall on a 5 x 5 grid. The points of convex polygons are compared with a brute-force
 * scan of the same region. An octree is split and merged back, and inclusion ratios are checked
 * between float ranges.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class UtilsAlgorithmTests
    {
        [Fact]
        public void TheShortestPathGoesAroundAWall()
        {
            // A 5x5 grid with a wall at x=2 from y=0 to y=3: from (0,0) to (4,0) the way goes over the wall's end.
            Func<vec2i, IEnumerable<vec2i>> neighbours = p => new[] { new vec2i(p.x + 1, p.y), new vec2i(p.x - 1, p.y), new vec2i(p.x, p.y + 1), new vec2i(p.x, p.y - 1) }
                .Where(n => n.x >= 0 && n.x < 5 && n.y >= 0 && n.y < 5 && !(n.x == 2 && n.y < 4));
            Func<vec2i, vec2i, float> manhattan = (a, b) => Math.Abs(a.x - b.x) + Math.Abs(a.y - b.y);

            // The same Manhattan function serves as both the step cost and the heuristic. The path
            // goes 4 steps up, 4 across and 4 down: 12 in cost and 13 cells, including both ends.
            Assert.True(AStar.TryGetPath(new vec2i(0, 0), new vec2i(4, 0), neighbours, manhattan, manhattan, out List<vec2i> path, out float cost));
            Assert.Equal(12, cost);
            Assert.Equal(13, path.Count);
            Assert.Equal(new vec2i(0, 0), path.First());
            Assert.Contains(new vec2i(2, 4), path);
            Assert.Equal(new vec2i(4, 0), path.Last());
            // Costs are spread backwards from the goal (4, 0), so the start's cost matches the
            // forward path's 12.
            var costs = ReversedAStar.CalculateCosts(new[] { new vec2i(4, 0) }, p => neighbours(p).GetEnumerator(), manhattan);
            Assert.Equal(12, costs[new vec2i(0, 0)]);
        }

        [Fact]
        public void PolygonsCoverEveryPointInsideTheirSlantedEdges()
        {
            // Inside scans rows from y 0 to 6 and x 0 to 6 within each row, so the polygon's
            // points must come out in that same order and include the edge points on the slanted
            // side.
            Assert.Equal(Inside((x, y) => x + y <= 6), Points(new vec2i(0, 0), new vec2i(6, 0), new vec2i(0, 6)));
            Assert.Equal(Inside((x, y) => Math.Abs(x - 3) + Math.Abs(y - 3) <= 3), Points(new vec2i(3, 0), new vec2i(6, 3), new vec2i(3, 6), new vec2i(0, 3)));
        }

        [Fact]
        public void AnOctreeMergedBackHoldsEachItemOnce()
        {
            var octree = new Octree(new Bounds(Vector3.zero, 8 * Vector3.one), 2, 2);
            var big = new BoundsCollidableBounds(new Bounds(Vector3.zero, 6 * Vector3.one));
            var low = new BoundsCollidableBounds(new Bounds(-3 * Vector3.one, Vector3.one));
            var high = new BoundsCollidableBounds(new Bounds(3 * Vector3.one, Vector3.one));
            octree.Add(big);
            octree.Add(low);
            octree.Add(high); // a third item splits the root; the big one goes into all eight children
            octree.RemoveLocally(low);
            octree.RemoveLocally(high); // one item left: the children merge back

            // With one item left, there is no pair to list, so the big item is not kept once for
            // each former child.
            Assert.False(octree.EnumerateNeighbourPairs(false).MoveNext());
        }

        [Fact]
        public void InclusionRatioIsThePartOfTheOtherRangeInsideThisOne()
        {
            Assert.Equal(1f, new FloatRange(0, 10).GetInclusionRatio(new FloatRange(2, 4)));
            // The overlap of 2 to 4 with 0 to 10 is 2 long, which is 0.2 of the other range's
            // length of 10.
            Assert.Equal(0.2f, new FloatRange(2, 4).GetInclusionRatio(new FloatRange(0, 10)));
            // The overlap 2 to 4 is 2 long, and the other range is 8 long, giving 0.25.
            Assert.Equal(0.25f, new FloatRange(0, 4).GetInclusionRatio(new FloatRange(2, 10)));
        }

        static string Points(params vec2i[] vertices) => string.Join(" ", new ConvexPolygonPoints2D(vertices).Select(p => p.x + "," + p.y));

        static string Inside(Func<int, int, bool> inside) =>
            string.Join(" ", from y in System.Linq.Enumerable.Range(0, 7) from x in System.Linq.Enumerable.Range(0, 7) where inside(x, y) select x + "," + y);
    }
}
