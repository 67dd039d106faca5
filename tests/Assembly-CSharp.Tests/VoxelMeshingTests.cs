using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class VoxelMeshingTests : VoxelTest
    {
        /// <summary>Voxels -> vectorizer -> renderer, wired as in a scene.</summary>
        static (SparseVoxelOctree svo, VectorizedSvoRenderer renderer) Scene<TVectorizer>(vec3i chunks, bool oneMeshPerChunk = false,
            bool keepMeshDataInMemory = false, MeshProcess post = null) where TVectorizer : SvoVectorizer
        {
            var svo = SparseVoxelOctree.CreateInstance(chunks, 2, 1, Vector3.zero);
            SvoFilter filter = Filter(svo);
            TVectorizer vectorizer = Build<TVectorizer>("Vectorizer");
            Serialize(vectorizer, "svoFilter", filter);
            Serialize(vectorizer, "oneMeshPerChunk", oneMeshPerChunk);
            Serialize(vectorizer, "keepMeshDataInMemory", keepMeshDataInMemory);
            vectorizer.postVectorizationProcess = post;
            VectorizedSvoRenderer renderer = Build<VectorizedSvoRenderer>("Renderer");
            renderer.vectorizer = vectorizer;
            renderer.meshFilterPrefab = EngineHost.NewPrefab("Mesh", typeof(MeshFilter)).GetComponent<MeshFilter>();
            vectorizer.gameObject.SetActive(true);
            renderer.gameObject.SetActive(true);
            return (svo, renderer);
        }

        static Mesh[] Meshes(VectorizedSvoRenderer renderer) =>
            renderer.GetComponentsInChildren<MeshFilter>().Select(f => f.sharedMesh).OrderBy(m => m.bounds.center.x).ToArray();

        [Fact]
        public void TheShownMeshBoundsTheSetVoxelsAndFollowsEdits()
        {
            var (svo, renderer) = Scene<SimpleCubesSvoVectorizer>(new vec3i(1, 1, 1), oneMeshPerChunk: true);
            svo.Set(new vec3i(1, 1, 1), true);
            EngineHost.RunFrames(2);
            Mesh mesh = Meshes(renderer).Single();
            Assert.Equal(6 * 4, mesh.vertexCount);
            Assert.Equal(new Bounds(new Vector3(1.5f, 1.5f, 1.5f), Vector3.one), mesh.bounds);

            svo.Set(new vec3i(2, 1, 1), true);
            EngineHost.RunFrames(2);
            mesh = Meshes(renderer).Single();
            Assert.Equal(10 * 4, mesh.vertexCount);
            Assert.Equal(new Bounds(new Vector3(2f, 1.5f, 1.5f), new Vector3(2, 1, 1)), mesh.bounds);
        }

        [Fact]
        public void TheWholeMeshOfTheCheapVectorizerSharesCornersAndIsSmoothed()
        {
            var smoothing = Build<SmoothingMeshProcess>("Smoothing");
            smoothing.iterations = 1;
            smoothing.gameObject.SetActive(true);
            var (svo, renderer) = Scene<CheapSvoVectorizer>(new vec3i(1, 1, 1), post: smoothing);
            svo.SetFull();
            EngineHost.RunFrames(2);
            Mesh cube = Meshes(renderer).Single();
            Assert.Equal(8, cube.vertexCount);
            Assert.Equal(new Vector3(2, 2, 2), cube.bounds.center);
            Assert.InRange(cube.bounds.size.x, 1f, 3.9f); // the 4-unit cube's corners are pulled in
        }

        [Fact]
        public void TheWholeMeshFollowsEditsWithEachFaceOnce()
        {
            var (svo, renderer) = Scene<CheapSvoVectorizer>(new vec3i(1, 1, 1), keepMeshDataInMemory: true);
            EngineHost.RunFrames(2);
            svo.Set(new vec3i(1, 1, 1), true);
            EngineHost.RunFrames(2);
            Mesh cube = Meshes(renderer).Single();
            Assert.Equal(8, cube.vertexCount);
            Assert.Equal(6 * 2 * 3, cube.triangles.Length);
        }

        [Fact]
        public void OneMeshPerChunkShowsEachChunkWhereItIs()
        {
            var (svo, renderer) = Scene<SimpleCubesSvoVectorizer>(new vec3i(2, 1, 1), oneMeshPerChunk: true);
            svo.Set(new vec3i(1, 1, 1), true);
            svo.Set(new vec3i(5, 1, 1), true);
            EngineHost.RunFrames(3);
            Assert.Equal(new[] { 1.5f, 5.5f }, Meshes(renderer).Select(m => m.bounds.center.x));
        }

        [Fact]
        public void AKeptMeshThatShrinksLosesItsOldVertices()
        {
            var (svo, renderer) = Scene<SimpleCubesSvoVectorizer>(new vec3i(1, 1, 1), oneMeshPerChunk: true, keepMeshDataInMemory: true);
            svo.Set(new vec3i(1, 1, 1), true);
            svo.Set(new vec3i(2, 1, 1), true);
            EngineHost.RunFrames(2);
            svo.Set(new vec3i(2, 1, 1), false);
            EngineHost.RunFrames(2);
            Mesh mesh = Meshes(renderer).Single();
            Assert.Equal(6 * 4, mesh.vertices.Length);
            Assert.Equal(Vector3.one, mesh.bounds.size);
        }
    }
}
