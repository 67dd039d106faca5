/*
 * Checks that the simple mesh voxelizer turns a closed mesh into an octree holding the voxels
 * inside it, and that a mesh filter with no mesh still yields an octree with no solid voxels.
 * Results come back through the voxelization done event, which stores the octree on a filter for
 * the assertions.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class VoxelizerTests : VoxelTest
    {
        /// <summary>A closed cube of half size h around the origin, faces wound outward as Unity draws them.</summary>
        static Mesh Cube(float h)
        {
            var mesh = new Mesh { name = "Cube" };
            // Bit 4 of the index picks x, bit 2 picks y and bit 1 picks z, so vertex 0 is
            // (-h,-h,-h) and vertex 7 is (h,h,h).
            mesh.vertices = System.Linq.Enumerable.Range(0, 8).Select(i => new Vector3((i & 4) != 0 ? h : -h, (i & 2) != 0 ? h : -h, (i & 1) != 0 ? h : -h)).ToArray();
            mesh.triangles = new[] { 0, 1, 3, 0, 3, 2, 7, 5, 4, 6, 7, 4, 0, 4, 5, 0, 5, 1, 7, 6, 2, 3, 7, 2, 0, 2, 6, 0, 6, 4, 7, 3, 1, 5, 7, 1 };
            mesh.RecalculateBounds();
            return mesh;
        }

        [Fact]
        public void VoxelizingAClosedCubeFillsTheVoxelsInsideIt()
        {
            SvoFilter filter = Filter(null);
            var model = new GameObject("Model").AddComponent<MeshFilter>();
            // With a half size of 1.9 at one voxel per unit, centres at -1, 0 and 1 fall inside
            // the cube, while centres at 2 or -2 lie beyond 1.9. That gives 3 voxels per axis.
            model.sharedMesh = Cube(1.9f);
            SimpleMeshVoxelizer voxelizer = Build<SimpleMeshVoxelizer>("Voxelizer");
            voxelizer.maxDepth = 2;
            voxelizer.voxelsPerUnit = 1;
            voxelizer.onVoxelizationDone.AddListener(svo => filter.SharedSvo = svo);
            voxelizer.gameObject.SetActive(true);
            EngineHost.RunFrame();

            voxelizer.Voxelize(model);

            var centers = Solid(filter.SharedSvo).Select(v => filter.SharedSvo.ToLocalPosition(v)).ToList();
            Assert.Equal(27, centers.Count); // the voxel centres at -1, 0 and 1 on each axis
            Assert.All(centers, c => Assert.True(Mathf.Abs(c.x) <= 1 && Mathf.Abs(c.y) <= 1 && Mathf.Abs(c.z) <= 1));
        }

        [Fact]
        public void VoxelizingAMeshFilterWithoutAMeshGivesAnEmptyModel()
        {
            SvoFilter filter = Filter(null);
            SimpleMeshVoxelizer voxelizer = Build<SimpleMeshVoxelizer>("Voxelizer");
            voxelizer.onVoxelizationDone.AddListener(svo => filter.SharedSvo = svo);
            voxelizer.gameObject.SetActive(true);
            EngineHost.RunFrame();

            voxelizer.Voxelize(new GameObject("Model").AddComponent<MeshFilter>());

            Assert.Empty(Solid(filter.SharedSvo));
        }
    }
}
