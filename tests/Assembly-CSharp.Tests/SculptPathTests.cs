/*
 * Drives voxel path editing with clicks on the model's front face, and checks objects that follow
 * a path point or the octree's bounds. Click presses the screen point in front of a voxel column,
 * optionally drags to another column, and releases; with autoSaveOnMouseUp set, each release saves
 * an undo step. The marker and box tests check world positions derived from the model's transform
 * and the octree's voxel grid.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class SculptPathTests : SculptTest
    {
        /// <summary>Presses the front face (z=0) of the model in front of voxel column (x,y), drags to (toX,toY) if
        /// given and releases, a frame after each.</summary>
        void Click(GameObject model, int x, int y, int toX = -1, int toY = -1)
        {
            EngineHost.PointerDown(model, Front(x, y));
            EngineHost.RunFrame();
            if (toX >= 0)
            {
                // The drag delta is in screen pixels: the difference of the two projected points.
                EngineHost.Drag(model, Front(toX, toY), Front(toX, toY) - Front(x, y));
                EngineHost.RunFrame();
            }
            // Releases where the drag ended, or where it began if there was no drag.
            EngineHost.PointerUp(model, Front(toX >= 0 ? toX : x, toX >= 0 ? toY : y));
            EngineHost.RunFrame();
        }

        /// <summary>
        /// Assumes the unmoved, unscaled model, whose front face is at z = -4.
        /// </summary>
        Vector2 Front(int x, int y) => Cam.WorldToScreenPoint(new Vector3(x - 3.5f, y - 3.5f, -4));

        [Fact]
        public void ClicksOnTheSurfaceAddInsertMoveAndDeletePathPoints()
        {
            Undo.autoSaveOnMouseUp = true;
            var model = Model((x, y, z) => true);
            VoxelsPath path = Build<VoxelsPath>("Path");
            path.undoManager = Undo;
            var pathEditor = model.gameObject.AddComponent<SurfaceVoxelsPathEditor>();
            pathEditor.svoFilter = model.Target;
            pathEditor.path = path;
            path.gameObject.SetActive(true);
            model.gameObject.SetActive(true);

            Click(model.gameObject, 1, 1);
            Click(model.gameObject, 6, 1);
            Click(model.gameObject, 6, 6);
            Click(model.gameObject, 3, 1);
            Click(model.gameObject, 6, 6, 5, 4);
            // The first three clicks append (1,1), (6,1) and (6,6). The click at (3,1) lies on the
            // first segment and is inserted between its ends. The drag then moves (6,6) to (5,4).
            // Every point is on the front layer z = 0.
            Assert.Equal(new[] { new vec3i(1, 1, 0), new vec3i(3, 1, 0), new vec3i(6, 1, 0), new vec3i(5, 4, 0) }, path.Points);

            EngineHost.SetButton("Delete", true);
            EngineHost.RunFrame();
            EngineHost.SetButton("Delete", false);
            Assert.Equal(3, path.PointCount);
            // Delete removes one point and clears the selection to -1.
            Assert.Equal(-1, pathEditor.SelectedIndex);

            Undo.Undo();
            // The first Undo brings back the deleted point, the dragged one at (5,4).
            Assert.Equal(new vec3i(5, 4, 0), path.GetPoint(3));
            Undo.Undo();
            // The second Undo reverts the drag, back to (6,6).
            Assert.Equal(new vec3i(6, 6, 0), path.GetPoint(3));

            Click(model.gameObject, 3, 3);
            EngineHost.SetButton("Cancel", true);
            EngineHost.RunFrame();
            EngineHost.SetButton("Cancel", false);
            // After the click at (3,3) and Cancel, the path is the same four points as before.
            Assert.Equal(new[] { new vec3i(1, 1, 0), new vec3i(3, 1, 0), new vec3i(6, 1, 0), new vec3i(6, 6, 0) }, path.Points);
        }

        [Fact]
        public void AMarkerFollowsAPathPointOnTheModel()
        {
            var model = Model((x, y, z) => true);
            // With the model at x = 10 and scale 2, voxel (x,y,z) is centred at (10 + 2(x-3.5),
            // 2(y-3.5), 2(z-3.5)).
            model.transform.position = new Vector3(10, 0, 0);
            model.transform.localScale = new Vector3(2, 2, 2);
            VoxelsPath path = Build<VoxelsPath>("Path");
            path.Points = new[] { new vec3i(0, 0, 0), new vec3i(7, 7, 7) };
            FollowVoxel marker = Build<FollowVoxel>("Marker", model.transform);
            marker.svoFilter = model.Target;
            var follower = marker.gameObject.AddComponent<FollowVoxelsPathPoint>();
            follower.path = path;
            follower.PointIndex = 1;
            int none = 0;
            follower.onFollowNone.AddListener(() => none++);
            model.gameObject.SetActive(true);
            path.gameObject.SetActive(true);
            marker.gameObject.SetActive(true);

            // Voxel (7,7,7): 10 + 2*3.5 = 17 and 2*3.5 = 7.
            Assert.Equal(new Vector3(17, 7, 7), marker.transform.position);
            // A lossy scale of 2 is exactly one voxel of the scaled model.
            Assert.Equal(new Vector3(2, 2, 2), marker.transform.lossyScale);

            path.SetPoint(1, new vec3i(1, 0, 0));
            // Voxel (1,0,0): 10 + 2*(-2.5) = 5 and 2*(-3.5) = -7.
            Assert.Equal(new Vector3(5, -7, -7), marker.transform.position);
            path.RemovePoint(1);
            // Removing the followed point raises onFollowNone once and leaves the marker where it
            // was.
            Assert.Equal(1, none);
            Assert.Equal(new Vector3(5, -7, -7), marker.transform.position);
        }

        [Fact]
        public void AMarkerOutsideTheScaledModelIsOneVoxelLong()
        {
            var model = Model((x, y, z) => true);
            model.transform.localScale = new Vector3(2, 2, 2);
            FollowVoxel marker = Build<FollowVoxel>("Marker");
            marker.svoFilter = model.Target;
            model.gameObject.SetActive(true);
            marker.gameObject.SetActive(true);

            // Although it is not parented to the model, the marker still takes the scaled voxel
            // size of 2.
            Assert.Equal(new Vector3(2, 2, 2), marker.transform.lossyScale);
        }

        [Fact]
        public void ABoxAlignedWithTheModelFollowsItsOctree()
        {
            var model = Model((x, y, z) => true);
            model.transform.position = new Vector3(10, 0, 0);
            AlignWithSvo box = Build<AlignWithSvo>("Box");
            // target is an instance field that is not public, so it is set through reflection.
            typeof(AlignWithSvo).GetField("target", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(box, model.Target);
            box.alignX = AlignWithSvo.Alignment.Minimum;
            box.alignY = AlignWithSvo.Alignment.Center;
            box.scaleX = box.scaleY = box.scaleZ = true;
            model.gameObject.SetActive(true);
            box.gameObject.SetActive(true);
            // The octree spans x 6..14 around the model at x = 10: Minimum on x gives 6, Center on
            // y gives 0, and the box takes the octree's size.
            Assert.Equal(new Vector3(6, 0, 0), box.transform.position);
            Assert.Equal(new Vector3(8, 8, 8), box.transform.localScale);

            model.Target.SharedSvo = SparseVoxelOctree.CreateInstance(new vec3i(2, 1, 1), 3, 2, Vector3.zero);
            // This octree has a zero offset, so it starts at the model's origin. With extent
            // (8,4,4), its minimum x is 10 and its y centre is 4/2 = 2.
            Assert.Equal(new Vector3(10, 2, 0), box.transform.position);
            Assert.Equal(new Vector3(8, 4, 4), box.transform.localScale);
        }
    }
}
