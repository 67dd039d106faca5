/*
 * Checks two engine-side utilities through the host. The first is a camera component that saves
 * its render texture as a PNG when Space is pressed. The second is the vector and rotation JSON
 * helpers, whose output is parsed back from text before it is read.
 */
using System.IO;
using SimpleJSON;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class EngineJobsTests : EngineTest
    {
        [Fact]
        public void SpaceKeyWritesTheCameraTextureAsPng()
        {
            string file = Path.GetFullPath(Application.dataPath + "/../SavedScreen.png");
            // Deleting the file first means a file left by an earlier run cannot make the later
            // existence checks pass.
            File.Delete(file);
            CameraToPng shooter = Build<CameraToPng>("Camera");
            shooter.gameObject.AddComponent<Camera>().targetTexture = new RenderTexture(64, 32, 24);
            shooter.gameObject.SetActive(true);
            // One frame without the key shows that nothing is written before Space is pressed.
            EngineHost.RunFrame();
            Assert.False(File.Exists(file));

            EngineHost.PressKey(KeyCode.Space);
            EngineHost.RunFrame();

            // LoadImage replaces the 2x2 size, so the asserts below read the saved image's own
            // 64x32 size.
            Texture2D png = new Texture2D(2, 2);
            Assert.True(png.LoadImage(File.ReadAllBytes(file)));
            Assert.Equal(64, png.width);
            Assert.Equal(32, png.height);
        }

        [Fact]
        public void JsonableUtilsRoundTripsVectorsAndRotations()
        {
            Vector3 v = new Vector3(1.5f, -2f, 1e-3f);
            Quaternion q = Quaternion.Euler(10, 20, 30);
            JSONArray vJson = JSON.Parse(v.ToJsonArray().ToString()).AsArray;
            JSONObject qJson = JSON.Parse(q.ToJsonClass().ToString()).AsObject;

            Vector3 vRead = Vector3.zero;
            Quaternion qRead = Quaternion.identity;
            ((IJsonReader)null).FromJsonArray(ref vRead, vJson);
            ((IJsonReader)null).FromJsonClass(ref qRead, qJson);
            Assert.Equal(v, vRead);
            Assert.Equal(q, qRead);
        }
    }
}
