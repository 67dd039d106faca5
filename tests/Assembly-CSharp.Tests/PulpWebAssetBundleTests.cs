/*
 * Tests an AssetBundlesQueue that fetches bundles from the stub server's "files" path and the
 * components that ask it for bundles: texture, material and mesh queries, a LOD group wrapper, a
 * scene loader, and direct Add calls. Each test calls Queue() first, then builds the components
 * that ask for bundles. It then pumps frames with StubServer.RunFramesUntil until the awaited
 * state appears. Finally it checks the applied assets, the queue's CurrentCount and the engine's
 * recorded exceptions. xUnit builds the StubServer fixture once for the class and passes it to
 * every test instance.
 */
using System.Collections.Generic;
using System.Reflection;
using Pulp;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    public class PulpWebAssetBundleTests : EngineTest, IClassFixture<StubServer>
    {
        readonly StubServer server;
        /// <summary>
        /// Set by Queue(); it stays null in a test that has not called it.
        /// </summary>
        AssetBundlesId bundleId;
        AssetBundlesQueue queue;

        public PulpWebAssetBundleTests(StubServer server)
        {
            this.server = server;
            // xUnit makes a new instance for every test, so this runs before each one and keeps a
            // value stored under this key by an earlier test from carrying over.
            PlayerPrefs.DeleteKey("BundleCacheIdKey");
        }

        /// <summary>The scene's queue, its bundles fetched from "http://127.0.0.1:port/files/".</summary>
        void Queue()
        {
            var host = ScriptableObject.CreateInstance<CompositePath>();
            // The trailing '/' is trimmed so the host and the "files" part below join into the URL
            // given in the summary.
            host.m_path = server.Url.TrimEnd('/');
            var files = ScriptableObject.CreateInstance<CompositePath>();
            // m_default chains this path onto the host path, which is how the two parts combine
            // into one root URL.
            files.m_default = host;
            files.m_path = "files";
            bundleId = ScriptableObject.CreateInstance<AssetBundlesId>();
            // rootUrl and bundleId are set before SetActive so they are already in place when the
            // queue's object becomes active.
            queue = Build<AssetBundlesQueue>("Bundles");
            queue.rootUrl = files;
            queue.bundleId = bundleId;
            queue.gameObject.SetActive(true);
        }

        /// <summary>A renderer whose main texture comes from a bundle.</summary>
        static AssetBundlesQueriableTexture TexturedRenderer(string bundleName, int priority = 0)
        {
            AssetBundlesQueriableTexture query = Build<AssetBundlesQueriableTexture>(bundleName);
            // The query writes into this renderer's material, so the renderer must exist before
            // the object is activated.
            query.renderer = query.gameObject.AddComponent<MeshRenderer>();
            // A fresh Standard material gives the query a "_MainTex" slot to fill; MainTexture
            // reads the same slot back.
            query.renderer.sharedMaterial = new Material(Shader.Find("Standard"));
            query.textureProperty = "_MainTex";
            query.BundleName = bundleName;
            // Only the test for a bundle without the asked assets passes a non-zero priority (10).
            query.currentPriority = priority;
            query.gameObject.SetActive(true);
            return query;
        }

        /// <summary>
        /// The cast holds only for queries made by TexturedRenderer; the result stays null until
        /// the bundle's texture has been applied.
        /// </summary>
        static Texture MainTexture(AssetBundleQuery query) => ((AssetBundlesQueriableTexture)query).renderer.sharedMaterial.GetTexture("_MainTex");

        [Fact]
        public void AQueryAppliesTheTextureOfItsBundleAndTheBundleVersionIsKept()
        {
            Queue();
            AssetBundlesQueriableTexture query = TexturedRenderer("Crate Texture");
            AssetBundleQuery loaded = null;
            // The listener receives the query itself, so a non-null value means this query
            // finished.
            query.onLoaded.AddListener(q => loaded = q);

            // The bundle is fetched once the version file has come: wait for both.
            Assert.True(StubServer.RunFramesUntil(() => loaded != null && MainTexture(query) != null && bundleId.BundleVersion != 0));

            var texture = (Texture2D)MainTexture(query);
            // The first pixel of the bundled texture is expected to be opaque red.
            Assert.Equal(new Color32(255, 0, 0, 255), texture.GetPixels32()[0]);
            Assert.Equal(3, bundleId.BundleVersion);
            // A newly created AssetBundlesId also reads 3, so the version is kept beyond the
            // instance that received it.
            Assert.Equal(3, ScriptableObject.CreateInstance<AssetBundlesId>().BundleVersion);
            // The queue holds no pending entry once the only query has been served.
            Assert.Equal(0, queue.CurrentCount);
        }

        [Fact]
        public void ALodGroupShowsALevelOnceItsQueriesHaveLoaded()
        {
            Queue();
            AssetBundlesQueriableTexture textured = TexturedRenderer("crate_texture");
            Renderer plain = Build<MeshRenderer>("Plain");
            LODGroup group = Build<LODGroup>("Lods");
            // Level 0 (screen height 0.5) holds the bundle-textured renderer and level 1 (0.1)
            // holds the plain one.
            group.SetLODs(new[] { new LOD(0.5f, new Renderer[] { textured.renderer }), new LOD(0.1f, new[] { plain }) });
            group.gameObject.AddComponent<BundlableLODGroup>();
            group.gameObject.SetActive(true);
            // One frame lets BundlableLODGroup act before its query has loaded.
            EngineHost.RunFrame();

            // While the textured level is still loading, the group's first level shows only the
            // plain renderer.
            Assert.Equal(new[] { plain }, group.GetLODs()[0].renderers);
            // Two levels again means the textured level has been put back after its query loaded.
            Assert.True(StubServer.RunFramesUntil(() => group.GetLODs().Length == 2));
            Assert.Equal(new Renderer[] { textured.renderer }, group.GetLODs()[0].renderers);
        }

        [Fact]
        public void ABundleAskedAsAWholeIsGivenToTheCallerOrNullWhenItCannotBeDownloaded()
        {
            Queue();
            var answers = new Dictionary<string, AssetBundle[]>();
            foreach (string name in new[] { "crate_notes", "missing_scene" })
                queue.Add<AssetBundle>(name, () => 0, bundles => answers[name] = bundles);

            Assert.True(StubServer.RunFramesUntil(() => answers.Count == 2));
            Assert.Equal(new[] { "assets/notes.txt" }, answers["crate_notes"][0].GetAllAssetNames());
            // A bundle that cannot be downloaded still triggers the callback, with a null first
            // element instead of no answer.
            Assert.Null(answers["missing_scene"][0]);
        }

        [Fact]
        public void TheQueueProgressOnlyGoesForwardWhileItsBundlesDownload()
        {
            Queue();
            var progress = new List<float>();
            ((FloatEvent)typeof(AssetBundlesQueue).GetField("onProgressChange", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(queue))
                .AddListener(p => { if (progress.Count == 0 || progress[progress.Count - 1] != p) progress.Add(p); });
            int answers = 0;
            foreach (string name in new[] { "crate_notes", "crate_texture" })
                queue.Add<AssetBundle>(name, () => 0, bundles => answers++);

            Assert.True(StubServer.RunFramesUntil(() => answers == 2 && queue.CurrentCount == 0));
            // One more frame lets the final progress report arrive after the last answer.
            EngineHost.RunFrame();

            // One download running and one waiting, then the second one running, then done.
            Assert.Equal(new[] { 0.125f, 0.25f, 1f }, progress);
        }

        [Fact]
        public void ABundleWithoutTheAssetsAskedDoesNotHoldUpTheOtherQueries()
        {
            Queue();
            // "crate_notes" holds a text asset rather than a texture (see the whole-bundle test),
            // and it is given priority 10 over the second query.
            TexturedRenderer("crate_notes", 10);
            AssetBundlesQueriableTexture query = TexturedRenderer("crate_texture");

            Assert.True(StubServer.RunFramesUntil(() => MainTexture(query) != null));
            Assert.Equal(0, queue.CurrentCount);
            // The query that cannot find its texture must not throw either.
            Assert.Empty(EngineHost.Exceptions);
        }

        [Fact]
        public void ASceneOutsideTheBuildIsLoadedFromTheBundleThatTheLoaderDownloads()
        {
            Queue();
            // UseResources("Bundles") is called before the loader is built.
            UseResources("Bundles");
            BundlableSceneLoader loader = Build<BundlableSceneLoader>("GardenLoader");
            loader.sceneName = "Garden";
            loader.bundleName = "garden_scene";
            loader.priorityProviderId = "Constant";
            loader.gameObject.SetActive(true);

            loader.Load();
            EngineHost.RunFrame();
            // One frame after Load the scene is not yet valid, because it only becomes loadable
            // once its bundle has arrived.
            Assert.False(SceneManager.GetSceneByName("Garden").IsValid());
            Assert.True(StubServer.RunFramesUntil(() => loader.Status == LoadStatus.Loaded));
            Assert.True(SceneManager.GetSceneByName("Garden").isLoaded);
        }

        [Fact]
        public void AMaterialQueryPutsTheMaterialOfItsBundleOnItsRenderer()
        {
            Queue();
            Renderer renderer = Build<MeshRenderer>("Crate");
            // One empty material slot means sharedMaterial stays null until the query fills it,
            // which is what the wait below checks.
            renderer.sharedMaterials = new Material[1];
            AssetBundlesQueriableMaterial query = renderer.gameObject.AddComponent<AssetBundlesQueriableMaterial>();
            query.BundleName = "crate_model_asset";
            query.gameObject.SetActive(true);

            Assert.True(StubServer.RunFramesUntil(() => renderer.sharedMaterial != null));
            Assert.Equal("Legacy Shaders/Diffuse", renderer.sharedMaterial.shader.name);
            Assert.Equal(new Color(0, 0.5f, 1, 1), renderer.sharedMaterial.color);
        }

        [Fact]
        public void AMeshQueryPutsTheMeshOfItsBundleOnItsMeshFilter()
        {
            Queue();
            MeshRenderer renderer = Build<MeshRenderer>("Crate");
            renderer.sharedMaterial = new Material(Shader.Find("Standard"));
            AssetBundlesQueriableMesh query = renderer.gameObject.AddComponent<AssetBundlesQueriableMesh>();
            query.BundleName = "crate_model";
            query.gameObject.SetActive(true);

            // The test adds no MeshFilter itself; the one read here is found on the query's
            // object.
            MeshFilter filter = query.GetComponent<MeshFilter>();
            Assert.True(StubServer.RunFramesUntil(() => filter.sharedMesh != null));
            Assert.Equal("crate", filter.sharedMesh.name);
            // The bundled mesh is expected to be named "crate" and to have three vertices.
            Assert.Equal(3, filter.sharedMesh.vertexCount);
        }

        [Fact]
        public void AQueryDestroyedBeforeItsBundleArrivesLeavesTheQueue()
        {
            Queue();
            AssetBundlesQueriableTexture query = TexturedRenderer("crate_texture");
            // After one frame the query is waiting in the queue, as the count of 1 shows.
            EngineHost.RunFrame();
            Assert.Equal(1, queue.CurrentCount);

            // Object.Destroy takes effect at the end of the frame, so the next frame is needed
            // before the count is checked.
            Object.Destroy(query.gameObject);
            EngineHost.RunFrame();

            Assert.Equal(0, queue.CurrentCount);
            Assert.Empty(EngineHost.Exceptions);
        }

        [Fact]
        public void AQueryDestroyedWhileAnotherWaitsForTheSameBundleLeavesTheOtherLoading()
        {
            Queue();
            AssetBundlesQueriableTexture kept = TexturedRenderer("crate_texture");
            AssetBundlesQueriableTexture dropped = TexturedRenderer("crate_texture");
            // Both queries ask for the same bundle and are queued before one of them is destroyed.
            EngineHost.RunFrame();

            Object.Destroy(dropped.gameObject);

            // The remaining query must still receive its texture after its twin has gone.
            Assert.True(StubServer.RunFramesUntil(() => MainTexture(kept) != null));
            Assert.Empty(EngineHost.Exceptions);
        }
    }
}
