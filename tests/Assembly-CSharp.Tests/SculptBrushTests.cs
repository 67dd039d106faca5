/*
 * Builds a scene of a camera, an undo manager and voxel models, then drives the spherical sculpt
 * brushes and the pointer sphere caster with simulated pointer events and checks which voxels
 * change. SculptTest supplies the scene and the helpers shared by every sculpt test class. Model
 * wraps an octree from Voxels in a collider and an undoable editor, and Stroke presses, holds and
 * releases at a world point. Each test adds a tool to the model while the model is still inactive,
 * sets its editor and sizes, and only then activates the model, so the tool is configured before
 * it handles any event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>A scene for the voxel tools: a camera at z=-10 looking at +z (with a PhysicsRaycaster), an undo
    /// manager, and models of 8x8x8 one-unit voxels centred on the origin, so voxel (x,y,z) has its centre at
    /// (x-3.5, y-3.5, z-3.5) and z=0 faces the camera.</summary>
    public abstract class SculptTest : EngineTest
    {
        protected readonly Camera Cam;
        protected readonly UndoManager Undo;

        protected SculptTest()
        {
            Cam = Build<Camera>("Camera");
            Cam.transform.position = new Vector3(0, 0, -10);
            // Lets the camera raycast against the models' box colliders so pointer events reach
            // them.
            Cam.gameObject.AddComponent<PhysicsRaycaster>();
            Cam.gameObject.SetActive(true);
            Undo = Build<UndoManager>("Undo");
            Undo.gameObject.SetActive(true);
        }

        /// <summary>An inactive model with a box collider and an undoable editor, solid where solid(x,y,z); with more
        /// chunks it is 8 voxels wider per chunk, still centred on the origin.</summary>
        protected UndoableVoxelsEditor Model(Func<int, int, int, bool> solid, string name = "Model", int chunks = 1)
        {
            SvoFilter filter = Build<SvoFilter>(name);
            filter.SharedSvo = Voxels(solid, chunks);
            // The collider covers the whole octree, 8 units per chunk, whatever the voxels hold,
            // so a press anywhere on the box reaches the model.
            filter.gameObject.AddComponent<BoxCollider>().size = new Vector3(8, 8, 8) * chunks;
            var editor = filter.gameObject.AddComponent<UndoableVoxelsEditor>();
            editor.Target = filter;
            // The editor shares the scene's undo manager, which is what lets a test revert its
            // edits with Undo.Undo.
            editor.undoManager = Undo;
            return editor;
        }

        protected static SparseVoxelOctree Voxels(Func<int, int, int, bool> solid, int chunks = 1)
        {
            // An offset of -4 units per chunk centres the octree on the origin; with two chunks it
            // spans -8..8 and voxel (x,y,z) is centred at (x-7.5, y-7.5, z-7.5).
            var svo = SparseVoxelOctree.CreateInstance(new vec3i(chunks, chunks, chunks), 3, 1, new Vector3(-4, -4, -4) * chunks);
            // Every cell is written, so the octree holds exactly the cells where solid is true;
            // two chunks means 16^3 = 4096 calls.
            for (int x = 0; x < 8 * chunks; x++)
                for (int y = 0; y < 8 * chunks; y++)
                    for (int z = 0; z < 8 * chunks; z++)
                        svo.Set(x, y, z, solid(x, y, z));
            return svo;
        }

        protected static int Count(SparseVoxelOctree svo) => svo.GetSolidVoxels().Count();

        /// <summary>Presses on the model at a world point, holds it for some frames and releases it.</summary>
        protected void Stroke(GameObject model, Vector3 world, int frames = 10)
        {
            // Only the screen projection of the world point is passed on, so its depth along the
            // camera's line of sight plays no part in the press.
            Vector2 point = Cam.WorldToScreenPoint(world);
            EngineHost.PointerDown(model, point);
            // Holding for several frames lets speed-driven brushes act repeatedly; one more frame
            // follows the release.
            EngineHost.RunFrames(frames);
            EngineHost.PointerUp(model, point);
            EngineHost.RunFrame();
        }
    }

    public class SculptBrushTests : SculptTest
    {
        /// <summary>
        /// The centre of voxel column (4,4), at 4 - 3.5 = 0.5 in x and y, on the model's front face
        /// at z = -4.
        /// </summary>
        static readonly Vector3 FrontOfColumn44 = new Vector3(0.5f, 0.5f, -4f);

        [Fact]
        public void HoldingTheDiggerDigsAHoleThatOneUndoFills()
        {
            var editor = Model((x, y, z) => true);
            var digger = editor.gameObject.AddComponent<SphericalDiggerVoxelsPencil>();
            digger.editor = editor;
            digger.Radius = 1; digger.Depth = 2; digger.DigSpeed = 60;
            editor.gameObject.SetActive(true);
            var svo = editor.Svo;

            Stroke(editor.gameObject, FrontOfColumn44);

            // Ten frames at speed 60 with radius 1 and depth 2 empty the first two voxels of
            // column (4,4) and some of their direct neighbours.
            Assert.False(svo.Get(4, 4, 0) || svo.Get(4, 4, 1) || svo.Get(3, 4, 0) || svo.Get(4, 5, 1));
            // The third voxel down the column, a diagonal neighbour and a neighbour two columns
            // away all stay solid.
            Assert.True(svo.Get(4, 4, 2) && svo.Get(3, 3, 0) && svo.Get(2, 4, 0));
            // One Undo brings back all 512 voxels, so the whole held stroke was recorded as a
            // single step.
            Undo.Undo();
            Assert.Equal(512, Count(svo));
        }

        [Fact]
        public void HoldingTheEmbossRaisesTheSurfaceTowardTheViewer()
        {
            // Solid from z = 4 back: 8*8*4 = 256 voxels, with the surface four voxels behind the
            // model's front face.
            var editor = Model((x, y, z) => z >= 4);
            var emboss = editor.gameObject.AddComponent<SphericalEmbossVoxelsPencil>();
            emboss.editor = editor;
            emboss.Radius = 1; emboss.Depth = 2; emboss.EmbossSpeed = 60;
            editor.gameObject.SetActive(true);
            var svo = editor.Svo;

            Stroke(editor.gameObject, FrontOfColumn44);

            // Column (4,4) grows two voxels toward the camera, into z = 3 and z = 2, and its
            // direct neighbour rises at z = 3 as well.
            Assert.True(svo.Get(4, 4, 3) && svo.Get(4, 4, 2) && svo.Get(3, 4, 3));
            // A column two away stays unraised, and nothing grows as far as the front layer z = 0.
            Assert.False(svo.Get(2, 4, 3) || svo.Get(4, 4, 0));
            Undo.Undo();
            Assert.Equal(256, Count(svo));
        }

        [Fact]
        public void TheBlurSmoothsABumpSeenThroughARenderPanel()
        {
            // The scene camera renders into a panel on the left half of an overlay canvas; only the panel routes pointers to it.
            UnityEngine.Object.DestroyImmediate(Cam.GetComponent<PhysicsRaycaster>());
            // After the camera's own raycaster is destroyed, this canvas, with the panel on it, is
            // the only route for pointer events to reach the model.
            Canvas canvas = Build<Canvas>("Canvas");
            canvas.gameObject.AddComponent<GraphicRaycaster>();
            RawImage image = Build<RawImage>("Panel", canvas.transform);
            image.rectTransform.anchorMin = Vector2.zero;
            image.rectTransform.anchorMax = new Vector2(0.5f, 1);
            // Anchors (0,0)-(0.5,1) with a zero size delta make the panel cover exactly the left
            // half of the canvas.
            image.rectTransform.sizeDelta = Vector2.zero;
            image.gameObject.AddComponent<RenderTextureRenderPanel>().RenderCamera = Cam;
            image.gameObject.AddComponent<RenderPanelRaycaster>();
            canvas.gameObject.SetActive(true);
            image.gameObject.SetActive(true);

            // A flat model plus a one-voxel bump at (4,4,3) in front of its surface, 257 voxels in
            // all.
            var editor = Model((x, y, z) => z >= 4 || (x == 4 && y == 4 && z == 3));
            var blur = editor.gameObject.AddComponent<SphericalBlurVoxelsPencil>();
            blur.editor = editor;
            blur.Radius = 2; blur.BlurRadius = 1.5f;
            editor.gameObject.SetActive(true);
            EngineHost.RunFrame();
            var svo = editor.Svo;

            Vector3 viewport = Cam.WorldToViewportPoint(FrontOfColumn44);
            // The scene is shown only inside the left-half panel, so a viewport x maps to half the
            // screen width while y keeps the full height.
            Vector2 point = new Vector2(viewport.x * Screen.width / 2, viewport.y * Screen.height);
            EngineHost.PointerDown(editor.gameObject, point);
            EngineHost.RunFrames(3);
            EngineHost.PointerUp(editor.gameObject, point);

            // The bump is gone and the total is back to the flat model's 256.
            Assert.False(svo.Get(4, 4, 3));
            Assert.Equal(256, Count(svo));
        }

        [Fact]
        public void HoveringReportsWhereTheSphereTouchesTheVoxels()
        {
            var editor = Model((x, y, z) => true);
            var caster = editor.gameObject.AddComponent<VoxelsPointerSphereCaster>();
            caster.target = editor.Target;
            caster.Range = 100; caster.Radius = 1;
            var hits = new List<Vector3>();
            int misses = 0;
            caster.onCollision.AddListener(hits.Add);
            caster.onNoCollision.AddListener(() => misses++);
            editor.gameObject.SetActive(true);

            EngineHost.PointerMove(editor.gameObject, Cam.WorldToScreenPoint(FrontOfColumn44));
            EngineHost.RunFrame();
            // Moving onto no object takes the pointer off the model; by then exactly one
            // onNoCollision is expected.
            EngineHost.PointerMove(null, Vector2.zero);

            // The single reported point lies at z = -4.5, half a unit in front of the front face
            // at z = -4, compared to one decimal place.
            Assert.Equal(-4.5f, hits.Single().z, 1);
            Assert.Equal(1, misses);
        }

        [Theory]
        [InlineData(typeof(SphericalDiggerVoxelsPencil))]
        [InlineData(typeof(SphericalEmbossVoxelsPencil))]
        [InlineData(typeof(SphericalBlurVoxelsPencil))]
        public void NoBrushReachesVoxelsBeyondItsRange(Type brush)
        {
            var editor = Model((x, y, z) => z >= 4 || (x == 4 && y == 4 && z == 3));
            var tool = (UndoableVoxelsEditorTool)editor.gameObject.AddComponent(brush);
            tool.editor = editor;
            brush.GetProperty("Range").SetValue(tool, 3f);
            brush.GetProperty("Radius").SetValue(tool, 1f);
            // Range and Radius are set on all three brushes. The other settings are set only where
            // GetProperty finds them, because it returns null for a missing property and ?. skips
            // the call.
            foreach (var (property, value) in new[] { ("DigSpeed", 60f), ("EmbossSpeed", 60f), ("Depth", 2f), ("BlurRadius", 1.5f) })
                brush.GetProperty(property)?.SetValue(tool, value);
            editor.gameObject.SetActive(true);

            Stroke(editor.gameObject, FrontOfColumn44);

            // With the camera at z = -10, the nearest voxel face (the bump's, at z = -1) is 9
            // units away, beyond the range of 3. Every brush must therefore leave all 257 voxels.
            Assert.True(editor.Svo.Get(4, 4, 3));
            Assert.Equal(257, Count(editor.Svo));
        }

        [Fact]
        public void TheDiggerRadiusIsInWorldUnitsOnAScaledModel()
        {
            var editor = Model((x, y, z) => true);
            // At scale 2 each voxel is two units wide, so the model spans -8..8, its front face is
            // at z = -8, and column (4,4) is centred at x = y = 1.
            editor.transform.localScale = new Vector3(2, 2, 2);
            var digger = editor.gameObject.AddComponent<SphericalDiggerVoxelsPencil>();
            digger.editor = editor;
            digger.Radius = 1; digger.Depth = 2; digger.DigSpeed = 60;
            editor.gameObject.SetActive(true);

            Stroke(editor.gameObject, new Vector3(1, 1, -7));

            // A world radius of 1 is only half a voxel here, so the front voxel of column (4,4) is
            // dug while its side neighbours stay.
            Assert.False(editor.Svo.Get(4, 4, 0));
            Assert.True(editor.Svo.Get(3, 4, 0) && editor.Svo.Get(4, 5, 0));
        }

        [Fact]
        public void TheDiggerPressedBetweenVoxelCentresDigsEveryVoxelItsSphereMeetsFirst()
        {
            var editor = Model((x, y, z) => true);
            var digger = editor.gameObject.AddComponent<SphericalDiggerVoxelsPencil>();
            digger.editor = editor;
            digger.Radius = 1.5f; digger.DigSpeed = 1;
            editor.gameObject.SetActive(true);
            var svo = editor.Svo;

            // The corner of columns (3,3), (3,4), (4,3) and (4,4): the sphere meets their front voxels at once.
            Stroke(editor.gameObject, new Vector3(0, 0, -4), 1);

            Assert.False(svo.Get(3, 3, 0) || svo.Get(3, 4, 0) || svo.Get(4, 3, 0) || svo.Get(4, 4, 0));
            // Column (5,4) lies one column beyond the corner and (3,3,2) lies two voxels deep, so
            // neither is among the voxels the sphere meets first.
            Assert.True(svo.Get(5, 4, 0) && svo.Get(3, 3, 2));
        }
    }
}
