using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Tests
{
    public class VoxelCastTests : VoxelTest
    {
        /// <summary>Two chunks of 4x4x4 voxels, scaled by 2 and moved to x = 10; a ray along x at voxel row y = z = 1.</summary>
        static (SvoFilter filter, Ray ray) Row()
        {
            var svo = SparseVoxelOctree.CreateInstance(new vec3i(2, 1, 1), 2, 1, Vector3.zero);
            foreach (var v in new[] { new vec3i(6, 1, 1), new vec3i(1, 1, 1), new vec3i(3, 0, 1), new vec3i(5, 1, 1) })
                svo.Set(v, true);
            SvoFilter filter = Filter(svo);
            filter.transform.position = new Vector3(10, 0, 0);
            filter.transform.localScale = new Vector3(2, 2, 2);
            return (filter, new Ray(new Vector3(0, 3, 3), Vector3.right));
        }

        [Fact]
        public void CastsReturnTheVoxelsAlongTheRayNearestFirst()
        {
            var (filter, ray) = Row();
            SparseVoxelOctree svo = filter.SharedSvo;
            Transform t = filter.transform;
            var row = new[] { new vec3i(1, 1, 1), new vec3i(5, 1, 1), new vec3i(6, 1, 1) };

            Assert.Equal(new[] { new vec3i(0, 0, 0), new vec3i(1, 0, 0) }, new SvoChunksRaycast(t, svo, ray, float.PositiveInfinity));
            Assert.Equal(row, new SvoVoxelsRaycast(t, svo, ray, float.PositiveInfinity, 2));
            Assert.Equal(row.Take(1), new SvoVoxelsRaycast(t, svo, ray, 15f, 2));
            // A radius of 1.5 voxels also takes (3,0,1), one voxel below the row.
            var wide = new[] { row[0], new vec3i(3, 0, 1), row[1], row[2] };
            Assert.Equal(wide, new SvoVoxelsSphereCast(t, svo, ray, float.PositiveInfinity, 3f, SvoVoxelsSphereCast.RadiusType.World, true));
            Assert.Equal(wide, new SvoVoxelsSphereCast(t, svo, ray, float.PositiveInfinity, 1.5f, SvoVoxelsSphereCast.RadiusType.Local, true));
            Assert.Equal(row, new SvoVoxelsSphereCast(t, svo, ray, float.PositiveInfinity, 0.5f, SvoVoxelsSphereCast.RadiusType.Voxels, true));
            // A whole-number radius reaches (3,0,1) exactly; voxels on the sphere's edge come once.
            Assert.Equal(wide, new SvoVoxelsSphereCast(t, svo, ray, float.PositiveInfinity, 1f, SvoVoxelsSphereCast.RadiusType.Voxels, true));
        }

        [Fact]
        public void ClickingTheModelReportsTheFirstVoxelUnderThePointer()
        {
            var (filter, _) = Row();
            filter.gameObject.AddComponent<BoxCollider>().size = new Vector3(8, 4, 4);
            filter.GetComponent<BoxCollider>().center = new Vector3(4, 2, 2);
            var trigger = filter.gameObject.AddComponent<RaycastVoxelTrigger>();
            trigger.target = filter;
            var click = filter.gameObject.AddComponent<PointerClickTrigger>();
            click.onPointerClick = new PointerEvent();
            EngineHost.AddPersistentListener<PointerEventData>(click.onPointerClick, trigger.Raycast);
            var hits = new List<vec3i>();
            var points = new List<Vector3>();
            trigger.onHitVoxel.AddListener(hits.Add);
            trigger.onHitPoint.AddListener(points.Add);
            var camera = new GameObject("Camera", typeof(Camera), typeof(PhysicsRaycaster));
            camera.transform.position = new Vector3(13, 3, -10); // looks along +z through voxel column x = y = 1
            EngineHost.RunFrame();

            EngineHost.Tap(filter.gameObject, new Vector2(Screen.width / 2f, Screen.height / 2f));

            Assert.Equal(new[] { new vec3i(1, 1, 1) }, hits);
            Assert.Equal(new Vector3(13, 3, 3), points.Single());
        }

        [Fact]
        public void ASphereCastThatPassesTheModelFindsNoVoxels()
        {
            var (filter, _) = Row();
            // Passes above the model: it would enter the x slab before leaving the y slab if it were lower.
            var ray = new Ray(new Vector3(0, 20, 3), new Vector3(1, -0.2f, 0).normalized);
            Assert.Empty(new SvoVoxelsSphereCast(filter.transform, filter.SharedSvo, ray, float.PositiveInfinity, 1f, SvoVoxelsSphereCast.RadiusType.World, false));
        }

        [Fact]
        public void ASphereCastAlongXAboveTheModelFindsNoVoxels()
        {
            var (filter, _) = Row();
            var ray = new Ray(new Vector3(0, 30, 3), Vector3.right); // y = 15 in voxels, the grid ends at 4
            Assert.Empty(new SvoVoxelsSphereCast(filter.transform, filter.SharedSvo, ray, float.PositiveInfinity, 1f, SvoVoxelsSphereCast.RadiusType.World, false));
        }

        [Fact]
        public void ASphereCastAlongXJustAboveTheModelFindsTheTopVoxelsItGrazes()
        {
            var (filter, _) = Row();
            var ray = new Ray(new Vector3(0, 9, 3), Vector3.right); // y = 4.5 in voxels, half a voxel above the grid
            var grazed = new SvoVoxelsSphereCast(filter.transform, filter.SharedSvo, ray, float.PositiveInfinity, 3f, SvoVoxelsSphereCast.RadiusType.World, false).ToList();
            Assert.Contains(new vec3i(0, 3, 1), grazed);
            Assert.Contains(new vec3i(7, 3, 1), grazed);
            Assert.DoesNotContain(grazed, v => v.y < 3);
        }
    }
}
