using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Pulp;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class Refresh : IMessage { }
    public class Scored : IMessage<int> { }

    /// <summary>
    /// Each handler records the message type name and any points it gets.
    /// </summary>
    public class Scoreboard : MonoBehaviour, Handle<Refresh>, Handle<Scored, int>
    {
        public readonly List<string> got = new List<string>();
        public void On<T>() => got.Add(typeof(T).Name);
        public void On<T>(int points) => got.Add(typeof(T).Name + " " + points);
    }

    /// <summary>Audio channels, secure prefs, logging levels and typed messages; PlayerPrefs in a folder of the test's own.</summary>
    public class UtilsServicesTests : EngineTest, IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own empty prefs folder.
        /// </summary>
        readonly string data = Path.Combine(Path.GetTempPath(), "utils-test-" + Guid.NewGuid().ToString("N"));

        public UtilsServicesTests()
        {
            Directory.CreateDirectory(data);
            EngineHost.SetPersistentDataPath(data);
        }

        /// <summary>
        /// The class lists IDisposable itself, so xUnit's Dispose call lands on this method, not
        /// the hidden base one. The data path is cleared before its folder is deleted.
        /// </summary>
        public new void Dispose()
        {
            // LoggerConfig may have replaced the default logger, so this puts back one that logs
            // everything.
            Logging.Default = new UnityLogger(LogLevel.All);
            base.Dispose();
            EngineHost.SetPersistentDataPath(null);
            Directory.Delete(data, true);
        }

        [Fact]
        public void TheMuteToggleAndTheVolumeSliderScaleTheSoundOfTheirChannel()
        {
            AudioChannel music = ScriptableObject.CreateInstance<AudioChannel>();
            AudioChannelDisplayer shown = Build<AudioChannelDisplayer>("Music");
            shown.Item = music;
            Toggle playing = Build<Toggle>("Playing", shown.transform);
            playing.isOn = true;
            EngineHost.AddPersistentListener<bool>(playing.onValueChanged, playing.gameObject.AddComponent<DisplayAudioChannelIsPlaying>().Set);
            Slider volume = Build<Slider>("Volume", shown.transform);
            ((RectTransform)volume.transform).sizeDelta = new Vector2(200, 20);
            // The slider maps a tap to a value through the fill rect's parent, which is the
            // 200-pixel-wide slider.
            volume.fillRect = (RectTransform)new GameObject("Fill", typeof(RectTransform)).transform;
            volume.fillRect.SetParent(volume.transform, false);
            EngineHost.AddPersistentListener<float>(volume.onValueChanged, volume.gameObject.AddComponent<DisplayAudioChannelVolume>().Set);
            AudioChannelFilter speaker = Build<AudioChannelFilter>("Speaker");
            speaker.gameObject.AddComponent<AudioSource>();
            // The channel field is private, so it is set through reflection.
            typeof(AudioChannelFilter).GetField("channel", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(speaker, music);
            foreach (var go in new[] { shown.gameObject, playing.gameObject, volume.gameObject, speaker.gameObject }) go.SetActive(true);

            // The toggle starts on, so this tap mutes the channel and the samples come out as 0.
            EngineHost.Tap(playing.gameObject);
            Assert.Equal(new[] { 0f, 0f }, Play(speaker));
            EngineHost.Tap(playing.gameObject);
            // After the second tap the toggle is on again. A tap 50 pixels right of the middle
            // sets the volume to 0.5 + 50 / 200 = 0.75. That scales 1 and -0.5 to 0.75 and -0.375.
            EngineHost.Tap(volume.gameObject, EngineHost.ScreenPointOf(volume.gameObject) + new Vector2(50, 0));
            Assert.Equal(new[] { 0.75f, -0.375f }, Play(speaker));
        }

        /// <summary>What the audio thread does with a block of samples of a playing source: its filters' OnAudioFilterRead.</summary>
        static float[] Play(Component source)
        {
            var samples = new[] { 1f, -0.5f };
            foreach (var filter in source.GetComponents<MonoBehaviour>())
                filter.GetType().GetMethod("OnAudioFilterRead", BindingFlags.Instance | BindingFlags.NonPublic)?.Invoke(filter, new object[] { samples, 1 });
            return samples;
        }

        [Fact]
        public void SecurePrefsReadBackAfterARestartAndAreNotStoredInClear()
        {
            SecurePlayerPrefs.SetString("token", "s3cret-value");
            SecurePlayerPrefs.SetInt("visits", 42);
            // The prefs must come back from the file alone.
            EngineHost.Reset(); // the program starts again and reads its prefs file

            Assert.Equal("s3cret-value", SecurePlayerPrefs.GetString("token"));
            Assert.Equal(42, SecurePlayerPrefs.GetInt("visits", 0));
            // A missing key gives back the default that was passed in.
            Assert.Equal(7, SecurePlayerPrefs.GetInt("missing", 7));
            string file = File.ReadAllText(Path.Combine(data, "PlayerPrefs.json"));
            // Neither the value nor the key name appears in clear text.
            Assert.DoesNotContain("s3cret", file);
            Assert.DoesNotContain("token", file);
        }

        [Fact]
        public void OnlyMessagesUpToTheConfiguredLevelAreLogged()
        {
            LoggerConfig config = Build<LoggerConfig>("Logger");
            config.releaseMaxLevel = LogLevel.Info;
            StepsManager steps = Build<StepsManager>("Steps");
            config.gameObject.SetActive(true);
            steps.gameObject.SetActive(true);

            // The maximum level is Info, so this Debug line is dropped, while the error still gets
            // through.
            steps.NextStep(); // logged at Debug level
            Logging.Default.LogError("Disk full", null);
            Assert.DoesNotContain(EngineHost.LogHistory, line => line.Contains("ON STEP CHANGE"));
            Assert.Contains(EngineHost.LogHistory, line => line.Contains("Disk full"));

            // The config is turned off and on around the change, so the new level takes effect.
            config.enabled = false;
            config.releaseMaxLevel = LogLevel.Debug;
            config.enabled = true;
            steps.NextStep();
            // The second step change is logged once Debug is allowed.
            Assert.Contains(EngineHost.LogHistory, line => line.Contains("ON STEP CHANGE: old 1, new 2"));
        }

        [Fact]
        public void ADevelopmentBuildLogsUpToItsOwnLevel()
        {
            // In a development build, the Debug line is logged even though releaseMaxLevel is
            // Info.
            EngineHost.SetDebugBuild(true);
            LoggerConfig config = Build<LoggerConfig>("Logger");
            config.releaseMaxLevel = LogLevel.Info;
            StepsManager steps = Build<StepsManager>("Steps");
            config.gameObject.SetActive(true);
            steps.gameObject.SetActive(true);

            steps.NextStep(); // logged at Debug level
            Assert.Contains(EngineHost.LogHistory, line => line.Contains("ON STEP CHANGE"));
        }

        [Fact]
        public void TypedMessagesReachTheActiveHandlersDownOrUpTheHierarchy()
        {
            Scoreboard root = Build<Scoreboard>("Root");
            Scoreboard child = Build<Scoreboard>("Child", root.transform);
            // Hidden is left inactive.
            Scoreboard hidden = Build<Scoreboard>("Hidden", root.transform);
            root.gameObject.SetActive(true);
            child.gameObject.SetActive(true);

            root.gameObject.BroadcastMessage<Refresh>();
            // Sending upwards reaches the child itself and then the root.
            child.SendMessageUpwards<Scored, int>(3);

            Assert.Equal(new[] { "Refresh", "Scored 3" }, root.got);
            Assert.Equal(new[] { "Refresh", "Scored 3" }, child.got);
            // A plain broadcast skips the inactive object.
            Assert.Empty(hidden.got);
            // Passing true also reaches inactive handlers, such as Hidden.
            root.BroadcastMessage<Refresh>(true);
            Assert.Equal(new[] { "Refresh" }, hidden.got);
        }
    }
}
