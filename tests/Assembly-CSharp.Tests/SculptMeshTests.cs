/*
 * Builds a flat 4x4 quad grid and checks the editable mesh, vertex path editing, mesh
 * transformations, topology queries, face painting and the dynamic quad against exact vertex ids,
 * positions and colours. Path tests go through Surface and Click, which drive a vertex path editor
 * with simulated presses and drags; the undo manager saves a step on each release. Transformation
 * and query tests work on a MeshData directly, and painting tests reach the internal MeshPainting
 * class through reflection via Paint. Every expected id follows from the grid's fixed numbering:
 * vertex i + 5j, and two triangles per quad in row order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class SculptMeshTests : SculptTest
    {
        /// <summary>A flat 4x4-quad grid facing the camera: vertex i + 5j at (i-2, j-2, 0), quads split along (i,j)-(i+1,j+1).</summary>
        static Mesh Grid()
        {
            var vertices = new List<Vector3>();
            var triangles = new List<int>();
            for (int j = 0; j <= 4; j++)
                for (int i = 0; i <= 4; i++)
                    vertices.Add(new Vector3(i - 2, j - 2, 0));
            for (int j = 0; j < 4; j++)
                for (int i = 0; i < 4; i++)
                {
                    // In quad (i,j), a and b are its bottom corners, and c and d are the corners
                    // one row up (a + 5 and b + 5).
                    int a = i + 5 * j, b = a + 1, c = a + 5, d = c + 1;
                    // Each quad adds triangles (a,c,d) and (a,d,b), which become faces 2(i+4j) and
                    // 2(i+4j)+1. For example, quad (0,0) gives face 0 = (0,5,6) and face 1 =
                    // (0,6,1), and its diagonal edge a-d joins 0 to 6.
                    triangles.AddRange(new[] { a, c, d, a, d, b });
                }
            // 25 vertices and 32 triangles.
            return new Mesh { vertices = vertices.ToArray(), triangles = triangles.ToArray() };
        }

        /// <summary>An active editable grid, edited through a vertex path editor on it; clicks make undo steps.</summary>
        VertexPath Surface(out EditableMesh surface)
        {
            // Each pointer release stores an undo step, so one Undo.Undo reverts one click or
            // drag.
            Undo.autoSaveOnMouseUp = true;
            surface = Build<EditableMesh>("Surface");
            VertexPath path = Build<VertexPath>("Path");
            path.undoManager = Undo;
            var editor = surface.gameObject.AddComponent<VertexPathEditor>();
            editor.meshes = new List<EditableMesh> { surface };
            editor.path = path;
            surface.gameObject.SetActive(true);
            path.gameObject.SetActive(true);
            surface.Data = new MeshData(Grid());
            return path;
        }

        /// <summary>Presses the surface at a local point, drags to another if given and releases, a frame after each.</summary>
        void Click(EditableMesh surface, float x, float y, float toX = float.NaN, float toY = float.NaN)
        {
            // Points are local to the surface and pass through its transform, so they stay on the
            // same grid vertices after the surface is moved or scaled.
            Vector2 from = Cam.WorldToScreenPoint(surface.transform.TransformPoint(new Vector3(x, y, 0)));
            // NaN means no drag: the release point then equals the press point and the drag step
            // is skipped.
            Vector2 to = float.IsNaN(toX) ? from : (Vector2)Cam.WorldToScreenPoint(surface.transform.TransformPoint(new Vector3(toX, toY, 0)));
            EngineHost.PointerDown(surface.gameObject, from);
            EngineHost.RunFrame();
            if (to != from)
            {
                EngineHost.Drag(surface.gameObject, to, to - from);
                EngineHost.RunFrame();
            }
            EngineHost.PointerUp(surface.gameObject, to);
            EngineHost.RunFrame();
        }

        static int[] Ids(IEnumerable<VertexData> vertices) => vertices.Select(v => v.id).ToArray();

        /// <summary>Calls the library's internal MeshPainting with its plain SetColor.</summary>
        static void Paint(string method, params object[] args)
        {
            Type painting = typeof(MeshData).Assembly.GetType("MeshPainting");
            // MeshPainting is found by name in the assembly that defines MeshData. Its SetColor
            // method is bound to the nested SetColorFunc delegate type.
            var setColor = Delegate.CreateDelegate(painting.GetNestedType("SetColorFunc"), painting.GetMethod("SetColor"));
            // The delegate is appended as the last argument, so args must be exactly the painting
            // method's parameters that come before it.
            painting.GetMethod(method).Invoke(null, args.Append(setColor).ToArray());
        }

        [Fact]
        public void ClickedKeyPointsAreJoinedAlongTheEdgesAndMovedByDragging()
        {
            VertexPath path = Surface(out var surface);

            Click(surface, -1.9f, -1.9f);
            Click(surface, 1.9f, 1.9f);
            // Presses near vertex 0 at (-2,-2) and vertex 24 at (2,2) become key points, and the
            // path between them follows the diagonal edges 0-6-12-18-24.
            Assert.Equal(new[] { 0, 6, 12, 18, 24 }, Ids(path.AllPoints));

            Click(surface, 1.9f, 1.9f, 1.9f, -1.9f);
            // Dragging the key at 24 to vertex 4 at (2,-2) reroutes the path along the bottom row.
            Assert.Equal(new[] { 0, 1, 2, 3, 4 }, Ids(path.AllPoints));
            Undo.Undo();
            // One Undo restores keys 0 and 24, so the drag was a single step.
            Assert.Equal(new[] { 0, 24 }, Ids(path.KeyPoints));
        }

        [Fact]
        public void AClickOnASegmentThatEndsAtAKeyInsertsBeforeThatKeyAndCancelRemovesItAfterRelease()
        {
            VertexPath path = Surface(out var surface);
            Click(surface, -1.9f, -1.9f);
            Click(surface, 1.9f, 1.9f);
            Click(surface, 1.9f, -1.9f);

            Click(surface, 1.4f, 1.6f); // beside the segment from vertex 18 to the key at 24
            // Vertex 23 at (1,2) is inserted just before key 24, the key at the end of that
            // segment.
            Assert.Equal(new[] { 0, 23, 24, 4 }, Ids(path.KeyPoints));

            EngineHost.SetButton("Cancel", true);
            EngineHost.RunFrame();
            EngineHost.SetButton("Cancel", false);
            // Cancel, pressed after the click was released, removes only the newly inserted key.
            Assert.Equal(new[] { 0, 24, 4 }, Ids(path.KeyPoints));
        }

        [Fact]
        public void TheEditableMeshShowsTheTransformationsInTheirOrder()
        {
            EditableMesh surface = Build<EditableMesh>("Surface");
            int changes = 0;
            surface.onGeometryChanged.AddListener(() => changes++);
            surface.gameObject.SetActive(true);
            var data = new MeshData(Grid());
            surface.Data = data;

            data.AddTransformation(new TransformMatrixVerticesTransformation(1, Matrix4x4.TRS(Vector3.right, Quaternion.identity, Vector3.one), null));
            data.AddTransformation(new MultiPlaneCutTransformation(0, new[] { new Plane(Vector3.right, Vector3.right) }, null));
            // Although added second, the cut (first argument 0) is applied before the shift (first
            // argument 1). The bottom row x = -2..2 is capped by the plane at x = 1 to -2,-1,0,1,1
            // and then shifted to -1,0,1,2,2; the opposite order would give -1,0,1,1,1.
            data.ApplyTransformations();
            EngineHost.RunFrame();

            Vector3[] shown = surface.MeshFilter.sharedMesh.vertices;
            Assert.Equal(new[] { -1f, 0f, 1f, 2f, 2f }, shown.Take(5).Select(v => v.x));
            // Both transformations together raise a single geometry change.
            Assert.Equal(1, changes);
            // Vector3.back (0,0,-1) points toward the camera at z = -10.
            Assert.Equal(Vector3.back, surface.MeshFilter.sharedMesh.normals[0]);

            // Restoring shows the initial positions at once, without running a frame.
            data.RestoreInitialPositions();
            Assert.Equal(-2f, surface.MeshFilter.sharedMesh.vertices[0].x);
        }

        [Fact]
        public void AMatrixTransformationMovesOnlyTheVerticesItsConditionAccepts()
        {
            EditableMesh surface = Build<EditableMesh>("Surface");
            surface.gameObject.SetActive(true);
            var data = new MeshData(Grid());
            surface.Data = data;

            // The condition receives each vertex; only ids 0..3 pass, so only those four move one
            // unit along +z.
            data.AddTransformation(new TransformMatrixVerticesTransformation(0, Matrix4x4.TRS(Vector3.forward, Quaternion.identity, Vector3.one), v => v.id < 4));
            data.ApplyTransformations();
            EngineHost.RunFrame();

            Vector3[] shown = surface.MeshFilter.sharedMesh.vertices;
            Assert.Equal(new[] { 0, 1, 2, 3 }, System.Linq.Enumerable.Range(0, 25).Where(i => shown[i].z == 1));
        }

        [Fact]
        public void MeshQueriesFollowTheTopology()
        {
            var data = new MeshData(Grid());
            // Vertex 12 sits at the origin, in the middle of the grid.
            VertexData centre = data.vertexSet[12];

            // Starting from a face around vertex 12, a sphere of radius 1.1 at the origin reaches
            // 12 and its four axis neighbours at distance 1, but not the diagonal vertices at
            // about 1.41.
            Assert.Equal(new[] { 7, 11, 12, 13, 17 }, Ids(data.GetConnectedVerticesInSphere(data.GetFacesAround(centre)[0].index, Vector3.zero, 1.1f)).OrderBy(i => i));
            // Edge neighbours are the four axis neighbours plus 6 and 18 on the split diagonal; 8
            // and 16 share no edge with 12.
            Assert.Equal(new[] { 6, 7, 11, 13, 17, 18 }, Ids(data.GetNeighbourVertices(centre)).OrderBy(i => i));
            // Vertex 2 at (0,-2) lies on the bottom border.
            Assert.True(MeshTools.IsVertexOnMeshLimit(data, data.vertexSet[2]));
            Assert.False(MeshTools.IsVertexOnMeshLimit(data, centre));
            // Expanding across every edge reaches all 32 faces.
            Assert.Equal(32, MeshTools.ExpandFace(data.faces[0], (face, edge) => true).Count);

            var ring = new VertexDataSet(new[] { 6, 7, 8, 11, 13, 16, 17, 18 }.Select(i => data.vertexSet[i]));
            // Cutting the grid along the ring of eight vertices around the centre leaves two
            // groups: the centre alone, and the 16 vertices of the outer border.
            Assert.Equal(new[] { 1, 16 }, MeshTools.GetAllNonBorderVertexGroups(data, ring).Select(g => g.Count).OrderBy(c => c));
            ExtractedMesh extracted = MeshTools.ExtractMeshByFaces(data.Vertices, data.Triangles, new[] { 0, 1 });
            // Faces 0 (0,5,6) and 1 (0,6,1) are reindexed in order of first use (0->0, 5->1, 6->2,
            // 1->3), which gives (0,1,2) and (0,2,3).
            Assert.Equal(new[] { 0, 1, 2, 0, 2, 3 }, extracted.triangles);
        }

        [Fact]
        public void PaintingAFaceColoursItsCorners()
        {
            var data = new MeshData(Grid());

            Paint("PaintFace", data.faces[1], (Color32)Color.red);

            Color32[] colours = data.Colors;
            // Face 1 is (0,6,1), so exactly those three vertices turn red.
            Assert.Equal(new[] { 0, 1, 6 }, System.Linq.Enumerable.Range(0, 25).Where(i => colours[i].r == 255));
        }

        [Fact]
        public void DynamicQuadSpansItsCornersAndFollowsThem()
        {
            Transform[] corners = System.Linq.Enumerable.Range(0, 4).Select(i => new GameObject("Corner" + i).transform).ToArray();
            // Corner 00 stays at the origin and the others span a 2x2 square in the z = 0 plane.
            corners[1].position = new Vector3(0, 2, 0);
            corners[2].position = new Vector3(2, 0, 0);
            corners[3].position = new Vector3(2, 2, 0);
            DynamicQuad quad = Build<DynamicQuad>("Quad");
            quad.rows = 2;
            quad.columns = 2;
            quad.keepMeshInMemory = true;
            (quad.corner00, quad.corner01, quad.corner10, quad.corner11) = (corners[0], corners[1], corners[2], corners[3]);
            var meshes = new List<Mesh>();
            quad.onMeshUpdated.AddListener(meshes.Add);
            quad.gameObject.SetActive(true);
            EngineHost.RunFrame();

            Mesh mesh = quad.GetComponent<MeshFilter>().sharedMesh;
            // A 2x2 split gives a 3x3 vertex lattice, so vertex 1 is (0,1,0), halfway up the first
            // edge, and vertex 4 is the centre (1,1,0).
            Assert.Equal(new[] { new Vector3(0, 0, 0), new Vector3(0, 1, 0), new Vector3(1, 1, 0) }, new[] { mesh.vertices[0], mesh.vertices[1], mesh.vertices[4] });
            // 4 cells * 2 triangles * 3 indices = 24.
            Assert.Equal(24, mesh.triangles.Length);

            corners[3].position = new Vector3(2, 2, 2);
            EngineHost.RunFrames(2);
            Assert.Equal(2, meshes.Count);
            // Lifting corner 11 to z = 2 moves the centre to the average of the four corners, z =
            // 2/4 = 0.5; the second onMeshUpdated shows the rebuild.
            Assert.Equal(new Vector3(1, 1, 0.5f), quad.GetComponent<MeshFilter>().sharedMesh.vertices[4]);
        }

        [Fact]
        public void UndoRestoresAKeyPointThatWasDraggedAgainAfterAnUndo()
        {
            VertexPath path = Surface(out var surface);
            Click(surface, -1.9f, -1.9f);
            Click(surface, 1.9f, 1.9f);
            Click(surface, 1.9f, 1.9f, 1.9f, -1.9f);
            Undo.Undo();

            Click(surface, 1.9f, 1.9f, -1.9f, 1.9f);
            Assert.Equal(new[] { 0, 20 }, Ids(path.KeyPoints));
            Undo.Undo();
            // After the first drag is undone, key 24 is dragged to vertex 20 at (-2,2). Undoing
            // that must restore 24, not the earlier drag target 4.
            Assert.Equal(new[] { 0, 24 }, Ids(path.KeyPoints));
        }

        [Fact]
        public void AKeyPointOfAMovedAndScaledMeshIsGrabbedWhereItIsShown()
        {
            VertexPath path = Surface(out var surface);
            // The surface is moved one unit right and doubled in size, so each shown vertex is at
            // 2*(local) + (1,0,0).
            surface.transform.position = new Vector3(1, 0, 0);
            surface.transform.localScale = new Vector3(2, 2, 2);

            Click(surface, -1.9f, -1.9f);
            Click(surface, 1.9f, 1.9f);
            Click(surface, 1.9f, 1.9f, 1.9f, -1.9f);

            // Because Click maps local points through the transform, the drag from key 24 still
            // lands on vertex 4.
            Assert.Equal(new[] { 0, 4 }, Ids(path.KeyPoints));
        }

        [Fact]
        public void PaintingFacesByValueColoursEachFaceOwnCorners()
        {
            var data = new MeshData(Grid());

            Paint("PaintFacesByValue", data, (Func<FaceData, float>)(face => face.index == 31 ? 1 : 0), Color.black, Color.white);

            Color32[] colours = data.Colors;
            Assert.Equal(new[] { 18, 19, 24 }, System.Linq.Enumerable.Range(0, 25).Where(i => colours[i].r == 255));
        }
    }
}
