/*
 * Drives the configurator app the way a user would. AppTest gives each test its own persistent
 * data folder, so PlayerPrefs survive a Restart within one test but never carry over between
 * tests. It also offers helpers to load scenes, click and type into objects by name, and read back
 * what is shown. Each helper advances simulated time itself, so every assertion sees the app after
 * its animations have had that long to run.
 */
using System;
using System.IO;
using System.Reflection;
using Player;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    /// <summary>The configurator app as the Player runs it: its scenes, a user acting by name, PlayerPrefs in a folder of the test's own.</summary>
    public abstract class AppTest : EngineTest, IDisposable
    {
        readonly string data = Path.Combine(Path.GetTempPath(), "app-test-" + Guid.NewGuid().ToString("N"));

        protected AppTest()
        {
            // The folder must exist and be the data path before Restart runs, so this test's
            // PlayerPrefs live only there.
            Directory.CreateDirectory(data);
            EngineHost.SetPersistentDataPath(data);
            Restart(null);
        }

        /// <summary>
        /// base.Dispose runs while the data path still points at the folder; only then is the path
        /// cleared and the folder deleted with all it holds.
        /// </summary>
        public new void Dispose()
        {
            base.Dispose();
            EngineHost.SetPersistentDataPath(null);
            Directory.Delete(data, true);
        }

        /// <summary>The program starts again: a clean engine and app statics (PlayerPrefs stay), its analytics logger at url.</summary>
        protected static void Restart(string loggerUrl)
        {
            EngineHost.Reset();
            // Static fields outlive EngineHost.Reset, so these four private statics of Analytics
            // are set back to null by reflection. If one is renamed, GetField returns null and
            // this line throws.
            foreach (string field in new[] { "config", "sender", "application", "session" })
                typeof(Analytics).GetField(field, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            // Without a test server, messages go to port 9 on the local machine, the well-known
            // discard port.
            Resources.Load<AnalyticsConfig>("AnalyticsConfig").mainLogger.url = loggerUrl ?? "http://127.0.0.1:9/analytics";
            AppScenes.Register();
        }

        protected static void Load(string scene)
        {
            SceneManager.LoadScene(scene);
            // Two frames run after the request, since SceneManager.LoadScene finishes loading in a
            // later frame, not within the call.
            EngineHost.RunFrames(2);
        }

        /// <summary>The configurator scene, unlocked with the password.</summary>
        protected static void Unlocked()
        {
            Load(AppScenes.Configurator);
            Type("PasswordInput", "password");
            Click("PasswordButton");
        }

        protected static void Click(string name, float thenSeconds = 0.1f)
        {
            User.Click(name);
            // The default 0.1 s lets a click's immediate effect show; tests pass 2 or 3 seconds
            // where a click starts a turn or a zoom.
            EngineHost.RunSeconds(thenSeconds);
        }

        protected static void Type(string name, string text) => User.Type(name, text);

        protected static bool Shown(string name)
        {
            // A name User.Find cannot resolve throws ArgumentException and counts as not shown;
            // any other exception still fails the test.
            try { User.Find(name); return true; }
            catch (ArgumentException) { return false; }
        }

        protected static string Text(string name) => User.Find(name).GetComponent<UnityEngine.UI.Text>().text;

        protected static float RingYaw => User.Find("Circle").transform.eulerAngles.y;
    }

    public class AppTests : AppTest
    {
        [Fact]
        public void TheRightPasswordUnlocksTheCarouselAndIsRememberedOnTheNextStart()
        {
            Load(AppScenes.Configurator);
            Type("PasswordInput", "wrong");
            Click("PasswordButton");
            Assert.True(Shown("PasswordPanel"));
            Assert.False(Shown("CarouselPanel"));

            Type("PasswordInput", "password");
            Click("PasswordButton");
            Assert.False(Shown("PasswordPanel"));
            Assert.True(Shown("RenderPanel"));

            // Restart keeps the data folder, so the remembered password skips the password panel
            // on the next start.
            Restart(null);
            Load(AppScenes.Configurator);
            Assert.True(Shown("RenderPanel"));
        }

        [Fact]
        public void TheRingTurnsZoomsOnAMachineThenAProductAndReturnGoesBackALevel()
        {
            Unlocked();
            EngineHost.RunSeconds(2);
            float turnedAlone = RingYaw;
            Assert.InRange(turnedAlone, 5f, 20f);

            User.Drag("RenderPanel", new Vector2(300, 0), EngineHost.RunFrame);
            EngineHost.RunSeconds(3);
            // DeltaAngle gives the shortest signed turn, so going from 10° to 355° gives -15°. The
            // 300 px drag to the right must turn the ring at least 5° the negative way.
            Assert.True(Mathf.DeltaAngle(turnedAlone, RingYaw) < -5f);

            Click("MachineB", 3);
            Assert.True(Vector3.Distance(User.Find("MachineB").transform.position, new Vector3(0, 0, -8.3f)) < 0.1f);

            Click("MachineB", 2);
            Assert.Equal("Machine B", Text("Title"));
            Assert.True(Shown("ReturnButton"));
            Assert.False(Shown("MachineA") || Shown("MachineC") || Shown("MainMenuButton"));

            Click("ProductB1", 2);
            Assert.Equal("Product B1", Text("Title"));
            Assert.True(Shown("LinkButton"));

            Click("ReturnButton", 2);
            Assert.Equal("Machine B", Text("Title"));
            Assert.False(Shown("LinkButton"));

            Click("ReturnButton", 2);
            Assert.False(Shown("PopupInfo"));
            Assert.True(Shown("MachineA") && Shown("MachineC") && Shown("MainMenuButton"));
        }

        [Fact]
        public void ATurnToTheClosestMachineReplacesTheTurnInProgressSoResetStopsTheRing()
        {
            Unlocked();
            Click("MachineB");
            // This turn starts while the click's turn is still running. One frame later,
            // ResetRotate must stop it, so the yaw stays exactly the same for a whole second.
            MachineManager.instance.RotateToClosestMachine();
            EngineHost.RunFrame();

            MachineManager.instance.ResetRotate();
            float stopped = RingYaw;
            EngineHost.RunSeconds(1);
            Assert.Equal(stopped, RingYaw);
        }

        [Fact]
        public void SpreadingTwoFingersZoomsTowardThePointBetweenThem()
        {
            Unlocked();
            Click("MachineB", 3);
            Click("MachineB", 3);
            Transform camera = Camera_Manager.instance.cameraRender.transform;
            Vector3 before = camera.position;

            // The left finger moves 200 px further left; the right one stays.
            Vector2 left = new Vector2(400, 300), right = new Vector2(700, 300), move = new Vector2(-200, 0);
            EngineHost.SetTouches(
                new Touch { fingerId = 0, position = left + move, deltaPosition = move, phase = TouchPhase.Moved },
                new Touch { fingerId = 1, position = right, phase = TouchPhase.Stationary });
            EngineHost.RunFrame();
            EngineHost.SetTouches();

            // The midpoint is (550, 300); the camera must have moved along the ray through it, to
            // within half a degree.
            Vector3 between = Camera_Manager.instance.cameraRender.ScreenPointToRay((left + right) / 2f).direction;
            Assert.True(Vector3.Angle(camera.position - before, between) < 0.5f);
        }

        [Fact]
        public void TheRingTurnsOnItsOwnAgainAfterTurningToTheFirstMachine()
        {
            Unlocked();
            // With the idle delay at 5 s, the 7 s after returning are enough for the ring to turn
            // on its own again, by 5 to 30 degrees.
            User.Find("AutoRotationManager").GetComponent<AutoRotationManager>().secondBeforeRotation = 5;
            EngineHost.RunSeconds(4);
            Click("MachineA", 3);
            Click("MachineA", 2);
            Click("ReturnButton", 2);
            float before = RingYaw;

            EngineHost.RunSeconds(7);
            Assert.InRange(Mathf.DeltaAngle(before, RingYaw), 5f, 30f);
        }

        [Fact]
        public void TheLockCodeLocksTheViewAndUnlocksItAgain()
        {
            Unlocked();
            Click("MachineB", 3);
            Click("MachineB", 2);
            Click("CadenasButton");
            foreach (string wrong in new[] { "", "1234" })
            {
                Type("CodeInput", wrong);
                Click("ValidButton");
                Assert.True(Shown("PopupCadenas"));
            }

            Type("CodeInput", "0000");
            Click("ValidButton");
            Assert.False(Shown("PopupCadenas"));
            // A locked view hides ReturnButton; entering the same code again unlocks the view and
            // brings the button back.
            Assert.False(Shown("ReturnButton"));

            Click("CadenasButton");
            Type("CodeInput", "0000");
            Click("ValidButton");
            Assert.True(Shown("ReturnButton"));
        }

        [Fact]
        public void TheLinkButtonOpensTheProductsUrl()
        {
            Unlocked();
            Click("MachineB", 3);
            Click("MachineB", 2);
            Click("ProductB1", 2);
            Click("LinkButton");
            Assert.Equal(new[] { "https://example.com/products/b1" }, EngineHost.OpenedUrls);
        }

        [Fact]
        public void TheMainMenuItemLoadsTheConfiguratorWhoseMainMenuButtonComesBack()
        {
            Load(AppScenes.MainMenu);
            Click("ConfiguratorItem");
            Click("ConfiguratorItem");
            Assert.Equal(AppScenes.Configurator, SceneManager.GetActiveScene().name);

            // This test's data folder is fresh, so the configurator still asks for the password.
            Type("PasswordInput", "password");
            Click("PasswordButton");
            Click("MainMenuButton");
            Assert.Equal(AppScenes.MainMenu, SceneManager.GetActiveScene().name);
        }
    }
}
