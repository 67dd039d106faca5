/*
 * Drives the web camera components through the engine host. A device selector feeds a controller,
 * a controller listener reports texture and device changes, and a picture taker reads its
 * controller through a private source field. The device list comes from the UNITY_WEBCAM_DEVICES
 * environment variable, which two tests replace and then restore in a finally block so later tests
 * see the earlier value. The tests set the video rotation angle on WebCamTexture and check the
 * results: 90 degrees swaps picture width and height, 330 does not, and the mesh path rotates the
 * UVs.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Pulp;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class WebCamTests : EngineTest
    {
        /// <summary>A picture taker whose scene reference points at the controller.</summary>
        private static WebCamPictureTaker Taker(WebCamController controller)
        {
            WebCamPictureTaker taker = Build<WebCamPictureTaker>("Shutter");
            // The source field is private, so reflection sets it as the scene file would; the
            // string must match the field's declared name.
            typeof(WebCamPictureTaker).GetField("source", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(taker, controller);
            taker.gameObject.SetActive(true);
            return taker;
        }

        /// <summary>
        /// Pictures are compared by the size of their texture, width then height.
        /// </summary>
        private static Vector2 Size(Sprite sprite) => new Vector2(sprite.texture.width, sprite.texture.height);

        [Fact]
        public void APictureIsTakenFromTheChosenDevice()
        {
            string devices = Environment.GetEnvironmentVariable("UNITY_WEBCAM_DEVICES");
            Environment.SetEnvironmentVariable("UNITY_WEBCAM_DEVICES", "Back Camera,Front Camera");
            try
            {
                WebCamDeviceSelector selector = Build<WebCamDeviceSelector>("Devices");
                WebCamController controller = Build<WebCamController>("WebCam");
                selector.onSelectedDeviceChange.AddListener(device => controller.Device = device);
                WebCamControllerListener feed = Build<WebCamControllerListener>("Feed");
                feed.Target = controller;
                WebCamTextureAspectRatioTrigger aspect = Build<WebCamTextureAspectRatioTrigger>("Aspect");
                var ratios = new List<float>();
                feed.onWebCamTextureChange.AddListener(aspect.Invoke);
                aspect.onInvoke.AddListener(ratios.Add);
                WebCamPictureTakerListener gallery = Build<WebCamPictureTakerListener>("Gallery");
                gallery.Target = Taker(controller);
                var pictures = new List<Sprite>();
                gallery.onTakePicture.AddListener(pictures.Add);
                foreach (var b in new MonoBehaviour[] { selector, controller, feed, aspect, gallery }) b.gameObject.SetActive(true);
                EngineHost.RunFrame();

                // The first call selects the first listed device and the second moves on to Front
                // Camera, matching the report order in the next test. The 1.5 seconds give the
                // texture time to start playing.
                selector.SelectNext(false);
                selector.SelectNext(false);
                EngineHost.RunSeconds(1.5f);

                Assert.Equal("Front Camera", controller.Texture.deviceName);
                Assert.True(controller.Texture.isPlaying);
                // The aspect trigger's latest report is 640 by 480 for the new feed.
                Assert.Equal(640f / 480f, ratios[ratios.Count - 1]);

                gallery.Target.TakePicture();
                // At angle 0 the first picture keeps the texture's 640 by 480. After the angle is
                // set to 90, the second comes out 480 by 640, with width and height swapped.
                WebCamTexture.StandInVideoRotationAngle = 90;
                gallery.Target.TakePicture();
                Assert.Equal(new[] { new Vector2(640, 480), new Vector2(480, 640) }, pictures.ConvertAll(Size));
            }
            finally
            {
                // Setting a null value removes the variable, so a variable that was unset before
                // the test is unset again.
                Environment.SetEnvironmentVariable("UNITY_WEBCAM_DEVICES", devices);
            }
        }

        [Fact]
        public void AListenerIsToldOnceOfEachNewDevice()
        {
            string devices = Environment.GetEnvironmentVariable("UNITY_WEBCAM_DEVICES");
            Environment.SetEnvironmentVariable("UNITY_WEBCAM_DEVICES", "Back Cam,USB Cam");
            try
            {
                WebCamDeviceSelector selector = Build<WebCamDeviceSelector>("Devices");
                WebCamController controller = Build<WebCamController>("WebCam");
                selector.onSelectedDeviceChange.AddListener(device => controller.Device = device);
                WebCamControllerListener feed = Build<WebCamControllerListener>("Feed");
                feed.Target = controller;
                var seen = new List<string>();
                // The null-conditional lets a null device be recorded as a null name instead of
                // throwing.
                feed.onDeviceChange.AddListener(device => seen.Add(device?.name));
                foreach (var b in new MonoBehaviour[] { selector, controller, feed }) b.gameObject.SetActive(true);
                EngineHost.RunFrame();

                // A frame runs between the two selections so each change is seen separately. The
                // expected list holds each name once and no null entry.
                selector.SelectNext(false);
                EngineHost.RunFrame();
                selector.SelectNext(false);
                EngineHost.RunSeconds(1.5f);

                Assert.Equal(new[] { "Back Cam", "USB Cam" }, seen);
            }
            finally
            {
                Environment.SetEnvironmentVariable("UNITY_WEBCAM_DEVICES", devices);
            }
        }

        [Fact]
        public void APictureIsTakenWhenTheCameraIsTurnedNearlyAFullTurn()
        {
            WebCamController controller = Build<WebCamController>("WebCam");
            controller.SetDevice(WebCamTexture.devices[0]);
            controller.gameObject.SetActive(true);
            WebCamPictureTaker taker = Taker(controller);
            Sprite picture = null;
            taker.onTakePicture.AddListener(p => picture = p);
            EngineHost.RunSeconds(1.5f);

            // 330 degrees is 30 short of a full turn, and the picture stays 640 by 480 rather than
            // swapping as it does at 90.
            WebCamTexture.StandInVideoRotationAngle = 330;
            taker.TakePicture();

            Assert.Equal(new Vector2(640, 480), Size(picture));
        }

        [Fact]
        public void TheLegacyMeshPathTurnsTheFeedUpright()
        {
            ApplyWebCamTextureRotation effect = Build<ApplyWebCamTextureRotation>("Feed");
            effect.Texture = new WebCamTexture(WebCamTexture.devices[0].name);
            // At 90 degrees each UV (u, v) becomes (1 - v, u), so (0,0) goes to (1,0), (0,1) to
            // (0,0) and (1,1) to (0,1). The assertion rounds to absorb float error from the
            // rotation.
            WebCamTexture.StandInVideoRotationAngle = 90;
            var mesh = new Mesh
            {
                vertices = new[] { Vector3.zero, Vector3.up, Vector3.one },
                uv = new[] { new Vector2(0, 0), new Vector2(0, 1), new Vector2(1, 1) },
                triangles = new[] { 0, 1, 2 },
            };

            effect.ModifyMesh(mesh);

            Assert.Equal(new[] { new Vector2(1, 0), new Vector2(0, 0), new Vector2(0, 1) },
                Array.ConvertAll(mesh.uv, v => new Vector2(Mathf.Round(v.x), Mathf.Round(v.y))));
        }
    }
}
