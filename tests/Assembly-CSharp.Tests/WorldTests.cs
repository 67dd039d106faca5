/*
 * Exercises scene and content loading and open world streaming against the engine host, which
 * registers each scene by name and build index with a builder that creates its objects. The
 * SceneLoader, UiLoadScene and WithTransitionSceneLoader tests load and unload registered scenes,
 * then check which objects exist afterwards. The CompositeContentLoader tests complete or fail two
 * trigger loaders by hand to check that the composite waits for every part and merges their
 * errors. The open world tests generate a grid of nodes, each with a scene loader, and move a
 * player to check which cells load and how streaming priority falls with distance.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Pulp;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class WorldTests : EngineTest
    {
        /// <summary>Sets a private serialized field, as the scene file does.</summary>
        static void SetSerialized(object target, string field, object value) =>
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);

        [Fact]
        public void SceneLoaderAddsTheSceneWithItsContentAndUnloadsIt()
        {
            // Only Table carries a BoxCollider, so finding one on Counter later shows the
            // placeholder applied the table prefab there.
            GameObject table = EngineHost.NewPrefab("Table", typeof(BoxCollider));
            GameObject chair = EngineHost.NewPrefab("Chair");
            GameObject lamp = EngineHost.NewPrefab("Lamp");
            // The builder runs when the scene loads and creates three objects, each bringing in a
            // prefab a different way: a placeholder, a child spawner set to three copies, and a
            // prefab loader whose prefab field is private.
            EngineHost.RegisterScene("Shop", 1, () =>
            {
                new GameObject("Counter").AddComponent<PrefabPlaceHolder>().prefab = table;
                InstantiateChildrenOnStart chairs = new GameObject("Chairs").AddComponent<InstantiateChildrenOnStart>();
                chairs.model = chair;
                chairs.count = 3;
                SetSerialized(new GameObject("Ceiling").AddComponent<PrefabLoader>(), "prefab", lamp);
            });
            SceneLoader loader = Build<SceneLoader>("ShopLoader");
            loader.sceneName = "Shop";
            loader.gameObject.SetActive(true);

            loader.Load();
            // Two frames let the load complete before the scene's contents are checked.
            EngineHost.RunFrames(2);
            Assert.Equal(LoadStatus.Loaded, loader.Status);
            Assert.True(SceneManager.GetSceneByName("Shop").isLoaded);
            Assert.NotNull(GameObject.Find("Counter").GetComponent<BoxCollider>());
            Assert.Equal(3, GameObject.Find("Chairs").transform.childCount);
            // An instantiated copy takes its source's name with (Clone) appended, so this child is
            // the lamp instance.
            Assert.Equal("Lamp(Clone)", GameObject.Find("Ceiling").transform.GetChild(0).name);

            loader.Unload();
            // One frame after unloading, the scene's objects are gone and the scene handle is no
            // longer valid.
            EngineHost.RunFrame();
            Assert.Null(GameObject.Find("Chairs"));
            Assert.False(SceneManager.GetSceneByName("Shop").IsValid());
        }

        [Fact]
        public void SceneLoaderReportsASceneThatIsNotInTheBuild()
        {
            var errors = new List<string>();
            // One loader per mode, async and not, each asks for a scene that was never registered.
            foreach (bool loadAsync in new[] { true, false })
            {
                SceneLoader loader = Build<SceneLoader>("NowhereLoader");
                loader.sceneName = "Nowhere";
                loader.loadAsync = loadAsync;
                loader.onLoadError.AddListener(errors.Add);
                loader.gameObject.SetActive(true);
                loader.Load();
            }

            EngineHost.RunFrames(3);
            // Each mode reports the same message once, giving two identical entries, and no scene
            // named Nowhere exists afterwards.
            Assert.Equal(new[] { "[SceneLoader] Cannot find scene : Nowhere", "[SceneLoader] Cannot find scene : Nowhere" }, errors);
            Assert.False(SceneManager.GetSceneByName("Nowhere").IsValid());
        }

        [Fact]
        public void NextSceneReplacesTheSceneButKeepsWhatMustSurvive()
        {
            // Menu, at build index 0, holds a Music object marked to survive loads and a Play
            // button whose click calls LoadNext.
            EngineHost.RegisterScene("Menu", 0, () =>
            {
                new GameObject("Music").AddComponent<DontDestroyOnLoad>();
                GameObject play = new GameObject("Play", typeof(RectTransform), typeof(Image), typeof(Button));
                EngineHost.AddPersistentListener(play.GetComponent<Button>().onClick, play.AddComponent<UiLoadScene>().LoadNext);
            });
            EngineHost.RegisterScene("Level", 1, () => new GameObject("Hero"));
            SceneManager.LoadScene(0);
            EngineHost.RunFrame();

            // Tapping Play loads the next build index, 1, so Level replaces Menu. Hero appears,
            // Music survives, and Play is destroyed along with Menu.
            EngineHost.Tap(GameObject.Find("Play"));
            EngineHost.RunFrame();
            Assert.Equal("Level", SceneManager.GetActiveScene().name);
            Assert.NotNull(GameObject.Find("Hero"));
            Assert.NotNull(GameObject.Find("Music"));
            Assert.Null(GameObject.Find("Play"));
        }

        [Fact]
        public void TransitionLoaderGoesThroughTheTransitionScene()
        {
            EngineHost.RegisterScene("Menu", 0, () => new GameObject("Title"));
            EngineHost.RegisterScene("Loading", 1, () => new GameObject("Spinner"));
            EngineHost.RegisterScene("Level", 2, () => new GameObject("Hero"));
            SceneManager.LoadScene("Menu");
            EngineHost.RunFrame();
            WithTransitionSceneLoader loader = ScriptableObject.CreateInstance<WithTransitionSceneLoader>();
            loader.transitionScene = "Loading";
            WithTransitionSceneLoaderListener listener = Build<WithTransitionSceneLoaderListener>("Fader");
            listener.Loader = loader;
            // The listener survives scene changes so it can keep reporting through the whole
            // transition.
            listener.gameObject.AddComponent<DontDestroyOnLoad>();
            listener.gameObject.SetActive(true);
            var seen = new List<string>();
            // Suspending inside the prepare callback holds the loader before it leaves the current
            // scene. Five frames later only the prepare step has been seen, and Menu's Title is
            // still present.
            listener.onPrepareToLoadScene.AddListener(s => { seen.Add("prepare " + s); loader.Suspend(); });
            listener.onTransitionSceneLoaded.AddListener(s => seen.Add("transition " + s));
            listener.onSceneLoaded.AddListener(s => seen.Add("loaded " + s));

            loader.LoadScene("Level");
            EngineHost.RunFrames(5);
            Assert.Equal(new[] { "prepare Level" }, seen);
            Assert.NotNull(GameObject.Find("Title"));

            // After Resume the loader passes through Loading to Level in that order, and Menu's
            // objects are gone.
            loader.Resume();
            EngineHost.RunFrames(10);
            Assert.Equal(new[] { "prepare Level", "transition Loading", "loaded Level" }, seen);
            Assert.Equal("Level", SceneManager.GetActiveScene().name);
            Assert.NotNull(GameObject.Find("Hero"));
            Assert.Null(GameObject.Find("Title"));
        }

        [Fact]
        public void TransitionLoaderLeavesNoObjectBehind()
        {
            // Both scenes are empty, so any GameObject found at the end would have been left by
            // the loader itself.
            EngineHost.RegisterScene("Menu", 0, () => { });
            EngineHost.RegisterScene("Level", 1, () => { });
            WithTransitionSceneLoader loader = ScriptableObject.CreateInstance<WithTransitionSceneLoader>();
            loader.LoadScene("Level");
            EngineHost.RunFrames(10);
            loader.LoadScene("Menu");
            EngineHost.RunFrames(10);

            Assert.Equal("Menu", SceneManager.GetActiveScene().name);
            Assert.Empty(Object.FindObjectsOfType<GameObject>());
        }

        [Fact]
        public void CompositeLoaderWaitsForEveryPartAndReportsTheirErrors()
        {
            CompositeContentLoader level = Build<CompositeContentLoader>("Level");
            TriggerContentLoader terrain = Build<TriggerContentLoader>("Terrain");
            TriggerContentLoader props = Build<TriggerContentLoader>("Props");
            // The loaders list is private, so it is set by reflection, with terrain first and
            // props second.
            SetSerialized(level, "loaders", new List<ContentLoader> { terrain, props });
            level.gameObject.SetActive(true);
            terrain.gameObject.SetActive(true);
            props.gameObject.SetActive(true);
            string error = null;
            level.onUnloadError.AddListener(e => error = e);

            level.Load();
            // Only terrain has finished, so the composite is still loading after a frame; it
            // reports Loaded only once props finishes too.
            terrain.SetLoaded();
            EngineHost.RunFrame();
            Assert.Equal(LoadStatus.Loading, level.Status);
            props.SetLoaded();
            EngineHost.RunFrames(2);
            Assert.Equal(LoadStatus.Loaded, level.Status);

            level.Unload();
            // Both parts fail to unload. The composite stays Loaded and reports one error joining
            // both messages on separate lines, with props first.
            terrain.SetUnloadError("terrain busy");
            props.SetUnloadError("props busy");
            EngineHost.RunFrames(2);
            Assert.Equal(LoadStatus.Loaded, level.Status);
            Assert.Equal("props busy\nterrain busy", error);
        }

        [Fact]
        public void CompositeLoaderCountsAPartAlreadyLoadedAsDone()
        {
            CompositeContentLoader level = Build<CompositeContentLoader>("Level");
            TriggerContentLoader terrain = Build<TriggerContentLoader>("Terrain");
            TriggerContentLoader props = Build<TriggerContentLoader>("Props");
            SetSerialized(level, "loaders", new List<ContentLoader> { terrain, props });
            level.gameObject.SetActive(true);
            terrain.gameObject.SetActive(true);
            props.gameObject.SetActive(true);
            bool loaded = false;
            level.onLoaded.AddListener(() => loaded = true);
            level.Load();
            // One part loads and the other fails, so the whole load fails and the status returns
            // to NotLoaded.
            terrain.SetLoaded();
            props.SetLoadError("props missing");
            EngineHost.RunFrames(2);
            Assert.Equal(LoadStatus.NotLoaded, level.Status);

            // On the second Load only props is completed by hand. Terrain is still loaded from the
            // first attempt and counts as done, so the composite reaches Loaded and raises
            // onLoaded.
            level.Load();
            props.SetLoaded();
            EngineHost.RunFrames(2);

            Assert.Equal(LoadStatus.Loaded, level.Status);
            Assert.True(loaded);
        }

        [Fact]
        public void OpenWorldStreamsTheCellsAroundTheWalkingPlayer()
        {
            OpenWorldManager manager = Build<OpenWorldManager>("World");
            // A load and unload distance of 1 keeps the player's cell and its direct neighbours
            // loaded.
            manager.LoadDistance = 1;
            manager.UnloadDistance = 1;
            manager.gameObject.SetActive(true);
            OpenWorldNodes2DGridGenerator street = Build<OpenWorldNodes2DGridGenerator>("Street");
            street.useNodePrefab = false;
            street.manager = manager;
            street.xCount = 4;
            street.zCount = 1;
            // The bounds span x from 0 to 40, split into four cells 10 units wide with centres at
            // 5, 15, 25 and 35. A zCount of 1 makes a single row.
            street.localBounds = new Bounds(new Vector3(20, 0, 0), new Vector3(40, 4, 10));
            street.pathCostDistanceFactor = 0.1f;
            street.gameObject.SetActive(true);
            street.Generate();
            for (int x = 0; x < 4; x++)
            {
                string house = "House" + x;
                EngineHost.RegisterScene("Cell" + x, x, () => new GameObject(house));
                // Each node loads its own scene, whose builder creates the matching House object,
                // so finding a house shows its cell is loaded.
                street.GetNode(x, 0).gameObject.AddComponent<SceneLoader>().sceneName = "Cell" + x;
            }
            GameObject player = new GameObject("Player");
            player.AddComponent<BoxCollider>().isTrigger = true;
            player.transform.position = new Vector3(5, 0, 0);
            // Builds a four-character map in cell order, H for a house that exists and - for one
            // that does not.
            string Houses() => string.Concat(new[] { 0, 1, 2, 3 }.Select(x => GameObject.Find("House" + x) != null ? "H" : "-"));

            EngineHost.RunFrames(5);
            // At x=5 the player is in cell 0, so cells 0 and 1 load.
            Assert.Equal("HH--", Houses());

            // At x=25 the player is in cell 2. Cell 0 is now two cells away and unloads, while
            // cells 1, 2 and 3 load, giving -HHH.
            player.transform.position = new Vector3(25, 0, 0);
            EngineHost.RunFrames(5);
            Assert.Equal("-HHH", Houses());

            OpenWorldDistanceBasedAssetBundlePriorityProvider priority = Build<OpenWorldDistanceBasedAssetBundlePriorityProvider>("Priority");
            // With a close range of 0 and a far range of 2, the house in the player's cell gets
            // priority 100 and its neighbours one cell away get 50 each.
            priority.closeRange = 0;
            priority.farRange = 2;
            Assert.Equal(new[] { 50, 100, 50 }, new[] { 1, 2, 3 }.Select(x =>
                priority.GetPriority(new AssetBundlePriorityProvider.Params(GameObject.Find("House" + x).transform, "cell", typeof(AssetBundle)))));
        }

        [Fact]
        public void GeneratedNodesKeepTheManagerOfTheirPrefabUnlessOverridden()
        {
            OpenWorldManager city = Build<OpenWorldManager>("City");
            city.gameObject.SetActive(true);
            // The node prefab already names City as its manager and loads a House prefab as its
            // content.
            GameObject prefab = EngineHost.NewPrefab("Node", typeof(OpenWorldNode), typeof(Pulp.PrefabLoader));
            prefab.GetComponent<OpenWorldNode>().Manager = city;
            prefab.GetComponent<Pulp.PrefabLoader>().Prefab = EngineHost.NewPrefab("House");
            OpenWorldNodes2DGridGenerator grid = Build<OpenWorldNodes2DGridGenerator>("Grid");
            grid.nodePrefab = prefab.GetComponent<OpenWorldNode>();
            // Without the override, the generated node keeps the prefab's manager rather than
            // taking one from the generator, whose manager is left unset here.
            grid.overrideManager = false;
            grid.xCount = grid.zCount = 1;
            grid.gameObject.SetActive(true);
            grid.Generate();

            // Making the node core and running a frame loads its House, giving the node exactly
            // one child.
            grid.GetNode(0, 0).SetCore();
            EngineHost.RunFrame();
            Assert.Equal(1, grid.GetNode(0, 0).transform.childCount);
        }

        [Fact]
        public void OpenWorldManagerTellsItsListeners()
        {
            OpenWorldManager manager = Build<OpenWorldManager>("World");
            manager.gameObject.SetActive(true);
            var seen = new List<string>();
            manager.onNodeRegistered.AddListener(n => seen.Add("registered " + n.name));
            manager.onRefreshed.AddListener(() => seen.Add("refreshed"));
            OpenWorldNode node = Build<OpenWorldNode>("Park");
            node.Manager = manager;
            node.gameObject.SetActive(true);

            // One frame is enough for the node to register and the manager to refresh, and the
            // events arrive in that order.
            EngineHost.RunFrame();
            Assert.Equal(new[] { "registered Park", "refreshed" }, seen);
        }
    }
}
