/*
 * Tests Analytics against a StubServer that writes each message it receives as one JSON line to a
 * temporary file. The tests check three things: a session's user actions arrive in order; an
 * action made while no server listens is sent on the next start, ahead of that start's
 * CreateSession; and without its configuration Analytics will not start. Received turns the file
 * back into short strings, so whole sequences compare in one Assert.Equal.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Player;
using Xunit;

namespace Tests
{
    public class AppAnalyticsTests : AppTest
    {
        /// <summary>The messages the collector wrote: the action, or the data's one field as "field:value".</summary>
        static List<string> Received(string file) => File.ReadAllLines(file).Select(line =>
        {
            JsonElement m = JsonDocument.Parse(line).RootElement;
            // A line without "data" gives its "action"; otherwise data must hold exactly one
            // field, as Single throws on none or several. So {"data":{"zoomOn":"Product B1"}}
            // gives "zoomOn:Product B1", and any action in that line is ignored.
            if (!m.TryGetProperty("data", out JsonElement data)) return m.GetProperty("action").GetString();
            JsonProperty p = data.EnumerateObject().Single();
            return p.Name + ":" + p.Value.GetString();
        }).ToList();

        [Fact]
        public void ActionsReachTheServerInOrderAndWaitWhileItIsDownUntilTheNextStart()
        {
            string first = Path.GetTempFileName(), second = Path.GetTempFileName();
            var expected = new List<string>
            {
                "CreateSession", "rotateTo:Machine B", "zoomOn:Machine B", "zoomOn:Product B1",
                "openLink:https://example.com/products/b1", "lockPanel:Open", "lockView:Product B1", "lockPanel:Open",
                "lockPanel:Unlock view", "returnButton:Machine B", "returnButton:Carousel", "CloseSession", "CreateSession",
            };
            using (var server = new StubServer("--analytics-out", first))
            {
                Restart(server.Url + "analytics");
                Unlocked();
                Click("MachineB", 3);
                Click("MachineB", 2);
                Click("ProductB1", 2);
                Click("LinkButton");
                Click("CadenasButton");
                Type("CodeInput", "0000");
                Click("ValidButton");
                Click("CadenasButton");
                Type("CodeInput", "0000");
                Click("ValidButton");
                Click("ReturnButton", 2);
                Click("ReturnButton", 2);
                Click("MainMenuButton");
                Click("ConfiguratorItem");
                Click("ConfiguratorItem");
                // The file fills as frames run, so frames run until it has as many lines as
                // expected before the contents are compared.
                Assert.True(StubServer.RunFramesUntil(() => File.ReadAllLines(first).Length >= expected.Count));
                Assert.Equal(expected, Received(first));
            }

            // Server down: the action waits in PlayerPrefs, through a restart of the program.
            Click("MachineC", 2);
            using (var server = new StubServer("--analytics-out", second))
            {
                Restart(server.Url + "analytics");
                Load(AppScenes.Configurator);
                Assert.True(StubServer.RunFramesUntil(() => File.ReadAllLines(second).Length >= 2));
                Assert.Equal(new[] { "rotateTo:Machine C", "CreateSession" }, Received(second));
            }
            // The first file still holds exactly the expected lines, so the action made while no
            // server listened reached only the second.
            Assert.Equal(expected.Count, File.ReadAllLines(first).Length);
            File.Delete(first);
            File.Delete(second);
        }

        [Fact]
        public void WithoutItsConfigurationAnalyticsStaysOffAndMakesNoSender()
        {
            UseResources("Localization");
            // Called twice: the second call must fail too, with no sender object left behind by
            // the first.
            Assert.False(Analytics.Initialize());
            Assert.False(Analytics.Initialize());
            Assert.Null(UnityEngine.GameObject.Find("AnalyticsRequestExecutor"));
        }
    }
}
