/*
 * Tests the project's request layers against the stub server's "files" and "entities" paths, where
 * hello.txt and bytes.bin are expected to hold Hello and Bytes. It covers factory-made requests
 * run by the default executor, the RequestExecutor with JSON, text and bytes requests, and a
 * TextRequest run as a coroutine. It also covers TextFileDownloader, FileReader and link buttons
 * that open URLs. Each test builds its components, activates them, starts the work and waits with
 * StubServer.RunFramesUntil before checking responses, status codes or reported errors.
 */
using System.Collections.Generic;
using System.IO;
using Pulp;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

#pragma warning disable CS0618 // Url is the project's obsolete asset, still used by these components

namespace Tests
{
    public class PulpWebRequestTests : EngineTest, IClassFixture<StubServer>
    {
        /// <summary>Any behaviour running a request's coroutine, as a scene script would.</summary>
        public class Runner : MonoBehaviour
        {
        }

        /// <summary>
        /// The expected content of the server's files/hello.txt.
        /// </summary>
        const string Hello = "Hello from the stub server.\n";
        /// <summary>
        /// The expected content of files/bytes.bin, also written to a local file in the FileReader
        /// test.
        /// </summary>
        static readonly byte[] Bytes = { 0, 1, 2, 255, 254, 128, (byte)'s', (byte)'t', (byte)'u', (byte)'b' };

        readonly StubServer server;

        public PulpWebRequestTests(StubServer server)
        {
            this.server = server;
        }

        /// <summary>The file host's root as a scene's CompositePath assets give it: "http://127.0.0.1:port/files/".</summary>
        CompositePath Files()
        {
            var root = ScriptableObject.CreateInstance<CompositePath>();
            // The trailing '/' is trimmed so the root and "files" join into the URL in the
            // summary.
            root.m_path = server.Url.TrimEnd('/');
            var files = ScriptableObject.CreateInstance<CompositePath>();
            files.m_default = root;
            files.m_path = "files";
            return files;
        }

        static UnityWebRequestExecutor DefaultExecutor()
        {
            var executor = Build<UnityWebRequestExecutor>("Executor");
            // AlwaysSetAsDefault is set before activation, and the tests then reach this executor
            // through WebRequestExecutor.Default.
            executor.awakeAction = DefaultableBehaviourAwakeAction.AlwaysSetAsDefault;
            executor.gameObject.SetActive(true);
            return executor;
        }

        [Fact]
        public void AFactoryMadeRequestRunsThroughTheDefaultExecutor()
        {
            DefaultExecutor();
            WebRequest done = null;
            var request = WebRequestFactory.Make<WebRequest>(HttpMethod.Get, Files() + "hello.txt", null, null, null, r => done = r);
            WebRequestExecutor.Default.Execute(request);

            Assert.True(StubServer.RunFramesUntil(() => done != null));
            Assert.True(done.IsSuccess);
            Assert.Equal(200, done.ResponseCode);
            Assert.Equal(Hello, done.ResponseString);
        }

        [Fact]
        public void AMissingFileEndsTheRequestInErrorAndTheExecutorStillReportsIt()
        {
            UnityWebRequestExecutor executor = DefaultExecutor();
            var reported = new List<WebRequest>();
            // onRequestDone is listened to separately from the request's own callback, so both
            // paths are checked.
            executor.onRequestDone.AddListener(reported.Add);
            WebRequest done = null;
            WebRequestExecutor.Default.Execute(WebRequestFactory.Make<WebRequest>(HttpMethod.Get, Files() + "missing.txt", null, null, null, r => done = r));

            Assert.True(StubServer.RunFramesUntil(() => done != null));
            Assert.True(done.IsError);
            Assert.Equal(404, done.ResponseCode);
            // The executor reports the failed request exactly once, and it is the same object the
            // callback received.
            Assert.Equal(new[] { done }, reported);
        }

        [Fact]
        public void TheRequestExecutorSendsJsonTextAndBytesRequestsInTurnToItsDomain()
        {
            RequestExecutor executor = Build<RequestExecutor>("Requests");
            // Both events are given fresh instances before activation, and before the listener
            // below is added to onRequestEnd.
            executor.onRequestStart = new RequestEvent();
            executor.onRequestEnd = new RequestEvent();
            // The configurator sets the server URL as the domain that relative paths such as
            // "entities/Item" are sent to.
            executor.gameObject.AddComponent<RequestExecutorUrlConfigurator>().executableUrl = server.Url;
            executor.gameObject.SetActive(true);
            var ended = new List<BaseRequest>();
            executor.onRequestEnd.AddListener(ended.Add);

            JsonResponse json = null;
            TextResponse text = null;
            var jsonRequest = JsonRequest.Create("entities/Item", 0, r => json = r, null);
            // The keys field asks for entity 2 only.
            jsonRequest.fields["keys"] = "[2]";
            var textRequest = TextRequest.Create("files/hello.txt", 0, r => text = r, null);
            var bytesRequest = new BytesRequest("files/bytes.bin", 0);
            executor.ExecuteRequest(jsonRequest);
            executor.ExecuteRequest(textRequest);
            // All three requests are queued at once; the assertion below expects them to end in
            // the order they were passed in.
            executor.ExecuteRequest(bytesRequest);

            Assert.True(StubServer.RunFramesUntil(() => ended.Count == 3));
            Assert.Equal(new BaseRequest[] { jsonRequest, textRequest, bytesRequest }, ended);
            // The reply's "success" array holds entries whose "value" is itself a JSON string,
            // which is parsed a second time to read the name.
            Assert.Equal("Second item", JSON.Parse(json.AsObject["success"][0]["value"].Value)["name"].Value);
            Assert.Equal(Hello, text.Text);
            Assert.Equal(Bytes, bytesRequest.Response.bytes);
        }

        [Fact]
        public void ARequestAnswersWithTheHttpStatusOnError()
        {
            Runner runner = Build<Runner>("Runner");
            runner.gameObject.SetActive(true);
            RequestErrorInfo error = null;
            // The request's Execute is run as a coroutine on an active behaviour, and only an
            // error callback is given.
            runner.StartCoroutine(TextRequest.Create(Files() + "missing.txt", 5, null, e => error = e).Execute());

            Assert.True(StubServer.RunFramesUntil(() => error != null));
            Assert.Equal(404, error.status);
        }

        [Fact]
        public void TheTextFileDownloaderGivesTheTextOrTheError()
        {
            TextFileDownloader downloader = Build<TextFileDownloader>("Downloader");
            downloader.gameObject.SetActive(true);
            string text = null, error = null;
            downloader.onSuccess.AddListener(t => text = t);
            downloader.onError.AddListener(e => error = e);
            var url = ScriptableObject.CreateInstance<Url>();
            url.value = Files() + "hello.txt";
            // Download accepts a Url asset here and a plain string on the next line; both results
            // are awaited together.
            downloader.Download(url);
            downloader.Download(Files() + "missing.txt");

            Assert.True(StubServer.RunFramesUntil(() => text != null && error != null));
            Assert.Equal(Hello, text);
            // The error text starts with the HTTP status.
            Assert.StartsWith("404", error);
        }

        [Fact]
        public void TheFileReaderReadsAUrlOrAFileAndReportsAMissingOne()
        {
            string file = Path.Combine(Application.persistentDataPath, "pulpweb-reader.bin");
            // A local file holding Bytes is written first, so the persistent-data read has
            // something to read.
            File.WriteAllBytes(file, Bytes);
            FileReader reader = Build<FileReader>("Reader");
            reader.gameObject.SetActive(true);
            var read = new List<byte[]>();
            int errors = 0;
            reader.onRead.AddListener(read.Add);
            reader.onError.AddListener(() => errors++);

            // With no root set, Path is used as a full URL.
            reader.SetRootToNone();
            reader.Path = Files() + "hello.txt";
            reader.Read();
            Assert.True(StubServer.RunFramesUntil(() => read.Count == 1));
            reader.Path = Files() + "missing.txt";
            // The missing URL must raise onError and add nothing to read.
            reader.Read();
            Assert.True(StubServer.RunFramesUntil(() => errors == 1));
            // With the persistent-data root, the relative name resolves to the file written above.
            reader.SetRootToPersistentData();
            reader.Path = "pulpweb-reader.bin";
            reader.Read();
            // A single frame is pumped for the local read before the file is deleted.
            EngineHost.RunFrame();
            File.Delete(file);

            Assert.Equal(Hello, System.Text.Encoding.UTF8.GetString(read[0]));
            // Two reads means the URL read and the local read each succeeded, while the missing
            // URL added none.
            Assert.Equal(2, read.Count);
            Assert.Equal(Bytes, read[1]);
        }

        [Fact]
        public void LinkButtonsOpenTheirConfiguredUrl()
        {
            Button button = Build<Button>("Link");
            UrlOpener opener = button.gameObject.AddComponent<UrlOpener>();
            CompositePath site = Files();
            // The persistent listener passes site as its argument, so the tap opens the files root
            // in a new tab.
            EngineHost.AddPersistentListener<CompositePath>(button.onClick, opener.OpenInNewTab, site);
            OpenUrlButton legacy = Build<OpenUrlButton>("LegacyLink");
            legacy.url = ScriptableObject.CreateInstance<Url>();
            // The legacy button takes its URL from a Url asset's value.
            legacy.url.value = "https://example.com/product";
            button.gameObject.SetActive(true);
            legacy.gameObject.SetActive(true);

            EngineHost.Tap(button.gameObject);
            EngineHost.Tap(legacy.gameObject);

            // EngineHost.OpenedUrls records the URLs in tap order, and the CompositePath is
            // compared through its ToString.
            Assert.Equal(new[] { site.ToString(), "https://example.com/product" }, EngineHost.OpenedUrls);
        }
    }
}
