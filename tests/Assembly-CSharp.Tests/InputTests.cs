/*
 * Drives input components through the host's simulated taps, drags, key presses and touches, and
 * records what their events send. Each test wires its listeners into lists before activating the
 * objects, then compares the recorded results. The raycast tests share an orthographic camera at z
 * -10 that carries a PhysicsRaycaster, so screen points map onto the box colliders placed at the
 * origin.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Tests
{
    public class InputTests : EngineTest
    {
        [Fact]
        public void ClicksDragsAndKeysBecomeEvents()
        {
            PointerClickTrigger area = Build<PointerClickTrigger>("Area");
            area.onPointerClick = new PointerEvent();
            DragAxisTrigger axis = area.gameObject.AddComponent<DragAxisTrigger>();
            InputKeyListener undo = Build<InputKeyListener>("Undo");
            undo.key = KeyCode.Z;
            // ModifierMode.Down requires Control to be held. The first Z press below must
            // therefore send nothing, and only the second press, made with LeftControl set,
            // records "undo".
            undo.ctrl = InputKeyListener.ModifierMode.Down;
            var got = new List<string>();
            area.onPointerClick.AddListener(e => got.Add("click"));
            axis.onDrag.AddListener(units => got.Add("drag " + units));
            undo.onKeyDown.AddListener(() => got.Add("undo"));
            area.gameObject.SetActive(true);
            undo.gameObject.SetActive(true);

            EngineHost.Tap(area.gameObject, new Vector2(10, 10));
            // 200 px in two moves at 100 px per unit; the release after a drag is no click.
            EngineHost.DragBetween(area.gameObject, new Vector2(10, 10), new Vector2(210, 10), 2);
            EngineHost.PressKey(KeyCode.Z);
            EngineHost.RunFrames(2);
            EngineHost.SetKey(KeyCode.LeftControl, true);
            EngineHost.PressKey(KeyCode.Z);
            EngineHost.RunFrames(2);

            // The order follows the calls: the tap, then one "drag 1" for each of the two moves,
            // then only the Control-held Z.
            Assert.Equal(new[] { "click", "drag 1", "drag 1", "undo" }, got);
        }

        [Fact]
        public void ASecondFingerIsFollowedByItsFingerId()
        {
            Camera camera = OrthographicCamera();
            BoxCollider box = Build<BoxCollider>("Box");
            box.size = new Vector3(4, 4, 1);
            var physics = box.gameObject.AddComponent<PhysicsPointerMoveTrigger>();
            var scene = box.gameObject.AddComponent<PointerMoveRaycastTrigger>();
            var hitsX = new List<float>();
            physics.onPointerMove.AddListener(hit => hitsX.Add(hit.point.x));
            scene.onPointerMove.AddListener(hit => hitsX.Add(hit.point.x));
            box.gameObject.SetActive(true);

            // Finger 0 is lifted, finger 1 stays. The host's pointer is a mouse, so the enter is sent as Unity's touch
            // module does, with the fingerId as pointerId.
            var enter = new PointerEventData(null) { pointerId = 1, position = camera.WorldToScreenPoint(Vector3.zero) };
            enter.pointerCurrentRaycast = new RaycastResult { gameObject = box.gameObject, module = camera.GetComponent<PhysicsRaycaster>() };
            ExecuteEvents.Execute(box.gameObject, enter, ExecuteEvents.pointerEnterHandler);
            // Only finger 1 is reported, moved to world x 1, so a trigger following pointer 1 has
            // to find this touch by fingerId rather than by its index.
            EngineHost.SetTouches(new Touch { fingerId = 1, position = camera.WorldToScreenPoint(Vector3.right), phase = TouchPhase.Moved });
            EngineHost.RunFrame();

            // An exception during the frame would show up in this list, which must stay empty.
            Assert.Empty(EngineHost.Exceptions);
            // The expected x values are 0 from the enter at the origin, then 1 from each of the
            // two triggers once the touch moves to x 1. Rounding to two decimals absorbs float
            // error from the screen round trip.
            Assert.Equal(new[] { 0f, 1f, 1f }, hitsX.Select(x => Mathf.Round(x * 100) / 100));
        }

        [Fact]
        public void APointerThatTheFilterRefusesSendsNoHits()
        {
            Camera camera = OrthographicCamera();
            BoxCollider box = Build<BoxCollider>("Box");
            box.size = new Vector3(4, 4, 1);
            var rightOnly = box.gameObject.AddComponent<MouseButtonEventFilter>();
            // Only the Right button passes this filter; the moves below come from a pointer it
            // refuses.
            rightOnly.buttons = new[] { PointerEventData.InputButton.Right };
            var physics = box.gameObject.AddComponent<PhysicsPointerMoveTrigger>();
            var scene = box.gameObject.AddComponent<PointerMoveRaycastTrigger>();
            // Both triggers share the one filter, so both lists must stay silent for the test to
            // pass.
            physics.filter = scene.filter = rightOnly;
            var hits = new List<string>();
            physics.onPointerMove.AddListener(hit => hits.Add("physics"));
            scene.onPointerMove.AddListener(hit => hits.Add("scene"));
            box.gameObject.SetActive(true);

            EngineHost.PointerMove(box.gameObject, camera.WorldToScreenPoint(Vector3.zero));
            EngineHost.PointerMove(box.gameObject, camera.WorldToScreenPoint(Vector3.right));
            EngineHost.RunFrame();
            Assert.Empty(hits);
        }

        [Fact]
        public void DraggingAroundAGlobalAxisTurnsAsDocumented()
        {
            Camera camera = OrthographicCamera();
            BoxCollider knob = Build<BoxCollider>("Knob");
            knob.size = new Vector3(6, 6, 1);
            RotationAxis rotation = knob.gameObject.AddComponent<RotationAxis>();
            rotation.target = new GameObject("Model").transform;
            rotation.space = RotationAxis.Space.Global;
            // The centre sits at z -0.5 and the axis (0, 2, 0) points along y without being unit
            // length; the drag points below share the centre's z and y offset.
            rotation.inSpaceRotationCenter = new Vector3(0, 0, -0.5f);
            rotation.inSpaceRotationAxis = new Vector3(0, 2, 0);
            knob.gameObject.SetActive(true);

            // Seen side-on, a drag across the axis by the pointer's distance from it (1) turns 45 degrees.
            Vector2 from = camera.WorldToScreenPoint(new Vector3(1, 0.5f, -0.5f));
            // The drag runs from world x 1 to x 2, one unit across the axis at distance 1 from it,
            // which by the comment above turns 45 degrees.
            Vector2 to = camera.WorldToScreenPoint(new Vector3(2, 0.5f, -0.5f));
            EngineHost.DragBetween(knob.gameObject, from, to);

            // A turn of -45 degrees about y reads back as 315, because eulerAngles reports angles
            // in the range 0 to 360.
            Assert.Equal(315f, rotation.target.eulerAngles.y, 1);
        }

        static Camera OrthographicCamera()
        {
            // Build leaves the camera inactive, so its settings are in place before it is enabled.
            Camera camera = Build<Camera>("Camera");
            camera.orthographic = true;
            // At z -10 looking along +z, the camera sees the colliders at the origin, and
            // orthographic projection keeps screen offsets linear in world x.
            camera.transform.position = new Vector3(0, 0, -10);
            camera.gameObject.AddComponent<PhysicsRaycaster>();
            camera.gameObject.SetActive(true);
            return camera;
        }
    }
}
