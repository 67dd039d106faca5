/*
 * Runs camera control components through the engine host. A click on a box, seen through a render
 * panel, pivots an orbit on the clicked point; a drag then turns the orbit and a scroll zooms it.
 * Locking and unlocking in target space is shown to leave the camera in place, and a move to a
 * target is shown to end on it. Clicks reach the scene through persistent listeners: the click
 * runs a raycast, and its hit point locks the orbit. Each test runs frames between steps so the
 * components update their transforms.
 */
using System.Collections.Generic;
using System.Linq;
using Pulp;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class UtilsCameraTests : EngineTest
    {
        [Fact]
        public void ClickingABoxSeenThroughAPanelPivotsTheOrbitOnItThenDragOrbitsAndScrollZooms()
        {
            // A camera orbits a pivot at the origin from 10 units; a click pivots it on the point clicked.
            Transform pivot = new GameObject("Pivot").transform;
            Camera cam = Build<Camera>("Camera");
            OrbitalLookAt orbit = cam.gameObject.AddComponent<OrbitalLookAt>();
            orbit.Target = pivot;
            RotateAroundPointLocker locker = cam.gameObject.AddComponent<RotateAroundPointLocker>();
            locker.target = orbit;
            cam.gameObject.SetActive(true);

            BoxCollider box = Build<BoxCollider>("Box");
            box.size = new Vector3(2, 2, 2);
            PointerClickTrigger click = box.gameObject.AddComponent<PointerClickTrigger>();
            RaycastPointTrigger hit = box.gameObject.AddComponent<RaycastPointTrigger>();
            // The pointer click feeds the raycast, and the hit point feeds the locker, so one tap
            // becomes a pivot on the clicked surface.
            EngineHost.AddPersistentListener<PointerEventData>(click.onPointerClick, hit.Raycast);
            EngineHost.AddPersistentListener<Vector3>(hit.onHit, locker.Lock);
            box.gameObject.SetActive(true);

            // The camera renders into a panel on the right half of an overlay canvas, which also takes drags and scrolls.
            Canvas canvas = Build<Canvas>("Canvas");
            canvas.gameObject.AddComponent<GraphicRaycaster>();
            RawImage panel = Build<RawImage>("Panel", canvas.transform);
            panel.rectTransform.anchorMin = new Vector2(0.5f, 0);
            panel.rectTransform.anchorMax = Vector2.one;
            // With zero size and anchors from (0.5, 0) to (1, 1), the panel fills the right half
            // of the canvas.
            panel.rectTransform.sizeDelta = Vector2.zero;
            panel.gameObject.AddComponent<RenderTextureRenderPanel>().RenderCamera = cam;
            panel.gameObject.AddComponent<RenderPanelRaycaster>();
            panel.gameObject.AddComponent<RotateOrbitalLookAtOnDrag>().target = orbit;
            panel.gameObject.AddComponent<ChangeOrbitalLookAtDistanceOnScroll>().target = orbit;
            canvas.gameObject.SetActive(true);
            panel.gameObject.SetActive(true);
            EngineHost.RunFrame();
            // Default orbit: 10 units back along -z from the pivot at the origin.
            Assert.Equal(new Vector3(0, 0, -10), cam.transform.position);

            // The panel's centre maps to the centre of the camera view, so the tap's ray runs
            // straight down the z axis to the box's near face at z = -1.
            Vector2 middle = EngineHost.ScreenPointOf(panel.gameObject);
            EngineHost.Tap(box.gameObject, middle);
            EngineHost.DragBetween(panel.gameObject, middle, middle + new Vector2(90, 0));
            EngineHost.Scroll(panel.gameObject, middle, new Vector2(0, 4));
            EngineHost.RunFrame();

            // Pivot on the box's face 9 units away; a yaw of 90 puts the camera on its left, 4 units closer.
            Assert.Equal(new Vector3(0, 0, -1), pivot.position);
            Assert.True(Vector3.Distance(new Vector3(-5, 0, -1), cam.transform.position) < 1e-4f, cam.transform.position.ToString());
        }

        [Fact]
        public void UnlockingAnOrbitInTargetSpaceLeavesTheCameraWhereItIs()
        {
            Transform pivot = new GameObject("Pivot").transform;
            // The pivot is turned 30 degrees so that target local space differs from world space.
            pivot.rotation = Quaternion.Euler(0, 30, 0);
            OrbitalLookAt orbit = Build<OrbitalLookAt>("Camera");
            orbit.Target = pivot;
            orbit.Space = OrbitalLookAt.Mode.TargetLocalSpace;
            orbit.Pitch = 20;
            orbit.Yaw = 45;
            RotateAroundPointLocker locker = orbit.gameObject.AddComponent<RotateAroundPointLocker>();
            locker.target = orbit;
            orbit.gameObject.SetActive(true);
            EngineHost.RunFrame();
            Transform cam = orbit.transform;
            Vector3 before = cam.position;

            // The lock point lies 4 units ahead on the view line, so locking changes the pivot but
            // not the view.
            locker.Lock(cam.position + 4 * cam.forward);
            EngineHost.RunFrame();
            locker.Unlock();
            EngineHost.RunFrame();

            // After unlocking, the orbit is back on the pivot at its original distance of 10, and
            // the camera has not moved.
            Assert.Equal(10, orbit.Distance);
            Assert.True(Vector3.Distance(before, cam.position) < 1e-4f, cam.position + " vs " + before);
        }

        [Fact]
        public void AMoveToATargetEndsOnIt()
        {
            Transform target = new GameObject("Target").transform;
            // The target is 5 units away; 1.5 seconds are run for the move to finish.
            target.position = new Vector3(3, 0, 4);
            GoToTargetMovable movable = Build<GoToTargetMovable>("Movable");
            movable.Target = target;
            var reached = new List<Transform>();
            movable.onTargetReached.AddListener(reached.Add);
            movable.gameObject.SetActive(true);

            movable.GoToTarget();
            EngineHost.RunSeconds(1.5f);

            // Single requires exactly one reached event for the move, and the end position must
            // match the target's position exactly.
            Assert.Equal(target, reached.Single());
            Assert.Equal(target.position, movable.transform.position);
        }
    }
}
