/*
 * Drives round 2D shapes through the engine host: editing handles, the sprite renderer, the
 * magnetizer that fits a shape to an image, the editor, the asset and the constraint solver.
 * Shapes are built from named nodes whose parent is given by name. They reach the components
 * through assets filled from JSON, as if loaded from a file. Screen placement follows one rule:
 * the edit panel maps shape units to pixels at 100 per unit around the screen centre. Picture
 * tests use 64-pixel images at 32 pixels a unit, so each test can check exact expected numbers.
 */
using Pulp;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class ShapeModellingTests : EngineTest
    {
        /// <summary>
        /// The parent is set by name, so a child node may be listed before or after its parent.
        /// </summary>
        private static RoundShape2D.Node Node(string name, float x, float y, float radius, string parent = null)
            => new RoundShape2D.Node(name, new Vector2(x, y), radius) { parentName = parent };

        private static RoundShape2D Shape(params RoundShape2D.Node[] nodes)
        {
            var shape = new RoundShape2D();
            shape.Nodes.AddRange(nodes);
            return shape;
        }

        /// <summary>An asset holding the shape as its file does.</summary>
        private static RoundShape2DAsset Asset(RoundShape2D shape)
        {
            var asset = ScriptableObject.CreateInstance<RoundShape2DAsset>();
            // Wraps the shape's JSON in a "shape" field and overwrites the asset with it, so the
            // asset's state matches one read from serialized data rather than one set through its
            // property.
            JsonUtility.FromJsonOverwrite("{\"shape\":" + JsonUtility.ToJson(shape) + "}", asset);
            return asset;
        }

        /// <summary>A 200 x 200 edit panel at the middle of the 1280 x 720 screen, 2 units high: shape point (x, y) is on
        /// screen at (640 + 100x, 360 + 100y). The handle is set up by the scene data in json.</summary>
        private static T Handle<T>(RoundShape2DAsset asset, string json) where T : RoundShapeHandle
        {
            Canvas canvas = Build<Canvas>("Canvas");
            canvas.gameObject.SetActive(true);
            EngineHost.RunFrame();
            RoundShapeEditPanel panel = Build<RoundShapeEditPanel>("Panel", canvas.transform);
            ((RectTransform)panel.transform).sizeDelta = new Vector2(200, 200);
            // The target asset is given before the handle exists, so the handle finds its shape
            // once the frame below runs.
            panel.Target = asset;
            T handle = Build<T>("Handle", panel.transform);
            JsonUtility.FromJsonOverwrite(json, handle);
            panel.gameObject.SetActive(true);
            handle.gameObject.SetActive(true);
            // This frame places the handle at its node's screen point before any test drags it.
            EngineHost.RunFrame();
            return handle;
        }

        /// <summary>A white capsule on black, 64 x 64: the pixels within 8 of the segment from (20, 32) to (44, 32).</summary>
        private static Sprite Capsule() =>
            Pictures.Draw(64, (x, y) => (new Vector2(x, y) - new Vector2(Mathf.Clamp(x, 20, 44), 32)).sqrMagnitude <= 64);

        /// <summary>
        /// Shape point (-0.5, 0.25), for example, maps to screen (590, 385).
        /// </summary>
        private static Vector2 OnScreen(float x, float y) => new Vector2(640 + 100 * x, 360 + 100 * y);

        private static void AssertAt(float x, float y, Vector2 actual)
        {
            Assert.Equal(x, actual.x, 3);
            Assert.Equal(y, actual.y, 3);
        }

        [Fact]
        public void DraggingATranslateHandleMovesItsNodeAndChildren()
        {
            RoundShape2DAsset asset = Asset(Shape(Node("body", 0, 0, 0.3f), Node("arm", 0.5f, 0, 0.1f, "body")));
            var handle = Handle<TranslateNodeRoundShapeHandle>(asset, "{\"targetNodeName\":\"body\"}");
            // The handle sits at the body's centre (0, 0), which is screen (640, 360).
            Assert.Equal((Vector3)OnScreen(0, 0), handle.transform.position);

            EngineHost.DragBetween(handle.gameObject, OnScreen(0, 0), OnScreen(-0.5f, 0.25f));

            AssertAt(-0.5f, 0.25f, asset.Shape.FindNode("body").center);
            // The arm moves by the same offset as its parent: (0.5, 0) + (-0.5, 0.25) = (0, 0.25).
            AssertAt(0, 0.25f, asset.Shape.FindNode("arm").center);
            Assert.Equal((Vector3)OnScreen(-0.5f, 0.25f), handle.transform.position);
        }

        [Fact]
        public void DraggingARotateAndStretchHandlePutsItsNodeOnThePointer()
        {
            RoundShape2DAsset asset = Asset(Shape(Node("shoulder", 0, 0, 0.1f), Node("elbow", 0.25f, 0, 0.1f, "shoulder"),
                Node("hand", 0.5f, 0, 0.1f, "elbow")));
            var handle = Handle<RotateAndStretchNodeRoundShapeHandle>(asset,
                "{\"targetNodeName\":\"hand\",\"pivotParentNodeName\":\"shoulder\"}");

            // The hand is dragged from 0.5 units right of the shoulder to 0.8 units above it. The
            // chain turns about the shoulder and stretches by 0.8 / 0.5 = 1.6, so the elbow goes
            // from 0.25 right to 0.25 * 1.6 = 0.4 up, and the shoulder pivot stays put.
            EngineHost.DragBetween(handle.gameObject, OnScreen(0.5f, 0), OnScreen(0, 0.8f));

            AssertAt(0, 0.8f, asset.Shape.FindNode("hand").center);
            AssertAt(0, 0.4f, asset.Shape.FindNode("elbow").center);
            AssertAt(0, 0, asset.Shape.FindNode("shoulder").center);
        }

        [Fact]
        public void TheSpriteRendererDrawsTheOutlineOfTheShape()
        {
            // Two circles of radius 0.25 at x = -0.25 and 0.25 touch at the middle and are joined
            // by a link.
            RoundShape2D shape = Shape(Node("a", -0.25f, 0, 0.25f), Node("b", 0.25f, 0, 0.25f));
            shape.Links.Add(new RoundShape2D.Link("a", "b"));
            RoundShape2DSpriteRenderer renderer = Build<RoundShape2DSpriteRenderer>("Renderer");
            Sprite drawn = null;
            // The listener captures the sprite the renderer produces, which is then read back
            // pixel by pixel.
            renderer.onRefresh.AddListener(s => drawn = s);
            renderer.Shape = shape;
            renderer.Width = renderer.Height = 64;
            renderer.gameObject.SetActive(true);
            EngineHost.RunFrame();

            // 32 pixels a unit from the middle: a capsule from x 16 to 48, y 24 to 40.
            Color32[] pixels = drawn.texture.GetPixels32();
            // The texture is 64 pixels wide and stored row by row, so pixel (x, y) is at x + 64 *
            // y; any alpha above zero counts as drawn.
            bool Drawn(int x, int y) => pixels[x + 64 * y].a > 0;
            Assert.True(Drawn(32, 24) && Drawn(32, 40) && Drawn(16, 32) && Drawn(48, 32));
            // The middle and the two circle centres at x 24 and 40 lie inside the shape and must
            // stay empty, which shows that only the outline is drawn; (32, 44) lies outside it.
            Assert.False(Drawn(32, 32) || Drawn(24, 32) || Drawn(40, 32) || Drawn(32, 44));
        }

        [Fact]
        public void TheMagnetizerFitsTheShapeToTheEdgesOfAnImage()
        {
            RoundShape2D fitted = null;
            RoundShapeMagnetizer magnetizer = Build<RoundShapeMagnetizer>("Magnetizer");
            // Sets the stop threshold and the iteration cap through JSON, as scene data would.
            JsonUtility.FromJsonOverwrite("{\"maxDisplacementStopThreshold\":0.001,\"maxIterations\":50}", magnetizer);
            magnetizer.onShapeChanged.AddListener(s => fitted = s);
            var node = Node("head", 0, 0, 0.45f);
            // The radius may range from 0.1 to 1, so the fitted 0.625 lies within the node's
            // limits.
            node.minRadius = 0.1f; node.maxRadius = 1f;
            magnetizer.shapeAsset = Asset(Shape(node));
            magnetizer.Source = Pictures.Disc(64, 32, 32, 20);
            magnetizer.gameObject.SetActive(true);

            magnetizer.ExecuteFullMagnetizationProcess();

            // The disc has a radius of 20 pixels, 32 pixels a unit.
            Assert.InRange(fitted.Nodes[0].radius, 0.58f, 0.66f);
            Assert.InRange(fitted.Nodes[0].center.magnitude, 0f, 0.05f);
            // The asset's own node keeps its 0.45 radius, so the fit works on a copy and reports
            // it only through onShapeChanged.
            Assert.Equal(0.45f, magnetizer.shapeAsset.Shape.Nodes[0].radius);
        }

        [Fact]
        public void TheMagnetizerFitsATwoNodeCapsuleToTheEdgesOfItsPicture()
        {
            RoundShape2D fitted = null;
            RoundShapeMagnetizer magnetizer = Build<RoundShapeMagnetizer>("Magnetizer");
            JsonUtility.FromJsonOverwrite("{\"maxDisplacementStopThreshold\":0.001,\"maxIterations\":50}", magnetizer);
            magnetizer.onShapeChanged.AddListener(s => fitted = s);
            // Both nodes start off by 0.06 in y and 0.13 short in x, and 0.07 small in radius, so
            // the fit has to move and grow them.
            RoundShape2D shape = Shape(Node("left", -0.25f, 0.06f, 0.18f), Node("right", 0.25f, 0.06f, 0.18f));
            foreach (var node in shape.Nodes) { node.minRadius = 0.1f; node.maxRadius = 1f; }
            shape.Links.Add(new RoundShape2D.Link("left", "right", 0, 10));
            magnetizer.shapeAsset = Asset(shape);
            // The capsule spans pixels 12 to 52 in x and 24 to 40 in y.
            magnetizer.Source = Capsule();
            magnetizer.gameObject.SetActive(true);

            magnetizer.ExecuteFullMagnetizationProcess();
            // 300 more iterations run after the full process, so the two-node fit gets further
            // toward the edges.
            magnetizer.ExecuteMagnetizationIterations(300);

            // 32 pixels a unit from the middle: the ends are at x -0.375 and 0.375, the radius is 0.25.
            Assert.Equal(-0.375f, fitted.Nodes[0].center.x, 0.02f);
            Assert.Equal(0.375f, fitted.Nodes[1].center.x, 0.02f);
            Assert.All(fitted.Nodes, n => Assert.Equal(0.25f, n.radius, 0.02f));
        }

        [Fact]
        public void TheMagnetizerDebugSpritesLineUpWithTheSource()
        {
            RoundShapeMagnetizer magnetizer = Build<RoundShapeMagnetizer>("Magnetizer");
            Sprite edges = null, outline = null;
            magnetizer.onCannyContoursSpriteChanged.AddListener(s => edges = s);
            magnetizer.onShapeSpriteChanged.AddListener(s => outline = s);
            magnetizer.shapeAsset = Asset(Shape(Node("head", 0, 0, 0.5f)));
            Sprite source = Pictures.Disc(64, 32, 32, 20);
            magnetizer.Source = source;
            magnetizer.gameObject.SetActive(true);

            magnetizer.ExecuteFullMagnetizationProcess();

            // Both debug sprites must share the source's pivot so that they overlay it without an
            // offset.
            Assert.Equal(source.pivot, edges.pivot);
            Assert.Equal(source.pivot, outline.pivot);
        }

        [Fact]
        public void TheEditorSavesItsShapeToTheAssetAndLoadsItBack()
        {
            RoundShape2DAsset asset = Asset(new RoundShape2D());
            RoundShape2DEditor editor = Build<RoundShape2DEditor>("Editor");
            editor.ShapeAsset = asset;
            editor.Shape = Shape(Node("a", 1, 2, 0.5f));
            editor.gameObject.SetActive(true);

            // Saving puts the editor's shape into the asset, where node "a" is then found at (1,
            // 2).
            editor.SaveToAsset();
            AssertAt(1, 2, asset.Shape.FindNode("a").center);

            asset.Shape.FindNode("a").center = new Vector2(3, 4);
            // Loading brings the asset's change back into the editor, and NotSame below shows that
            // the editor holds a separate object rather than the asset's own.
            editor.LoadFromAsset();
            AssertAt(3, 4, editor.Shape.FindNode("a").center);
            Assert.NotSame(asset.Shape, editor.Shape);
        }

        [Fact]
        public void ResettingTheAssetBringsBackTheShapeOfItsFileAndAShapeAssignedBeforeAnyReadIsKept()
        {
            RoundShape2DAsset asset = Asset(Shape(Node("a", 1, 2, 0.5f)));
            asset.Shape.FindNode("a").center = new Vector2(3, 4);

            // The asset's data still holds (1, 2) from the JSON in Asset, so resetting drops the
            // edit to (3, 4).
            asset.ResetShape();

            AssertAt(1, 2, asset.Shape.FindNode("a").center);

            RoundShape2D assigned = Shape(Node("b", 5, 6, 0.5f));
            RoundShape2DAsset fresh = Asset(Shape(Node("a", 1, 2, 0.5f)));
            // The shape is assigned before anything reads fresh.Shape, and the read must give that
            // very object back rather than the one from the data.
            fresh.Shape = assigned;
            Assert.Same(assigned, fresh.Shape);
        }

        [Fact]
        public void ConstraintsBringAnAngleIntoItsLimitsWhileALengthIsFixed()
        {
            RoundShape2D shape = Shape(Node("p", 0, 0, 0.2f), Node("a", 1, 0, 0.2f), Node("b", 2, 0, 0.2f),
                Node("q", 0, 3, 0.2f), Node("r", 1, 3, 0.2f));
            shape.Links.Add(new RoundShape2D.Link("p", "a") { name = "pa" });
            shape.Links.Add(new RoundShape2D.Link("a", "b") { name = "ab" });
            shape.Links.Add(new RoundShape2D.Link("q", "r", 2, 2) { name = "qr", centerOfMass = 0.5f });
            shape.AngularConstaints.Add(new RoundShape2D.AngularConstraint { parentLink = "pa", childLink = "ab", minAngle = 10, maxAngle = 10 });

            // Solving must turn ab to 10 degrees while keeping its length at 1. The test also
            // expects qr, which starts 1 long, to end 2 long, the value given twice to its link.
            Assert.True(shape.ApplyConstraints(20, 10));

            shape.TryGetLinksAngle("pa", "ab", out float angle);
            shape.TryGetLinkLength(shape.FindLink("ab"), out float ab);
            shape.TryGetLinkLength(shape.FindLink("qr"), out float qr);
            Assert.Equal(10f, angle, 2);
            Assert.Equal(1f, ab, 3);
            Assert.Equal(2f, qr, 3);
        }
    }
}
