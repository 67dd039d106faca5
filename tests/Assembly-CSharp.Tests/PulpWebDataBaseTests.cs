/*
 * Tests the data layer against the stub server: a DataBase whose Item collection is fetched as
 * JSON from "entities/Item" through a UnityWebRequestExecutor made the default. Scene<STORAGE>
 * builds the executor, the database and the collection, with the storage type chosen per test. It
 * fills the collection's private provider and storage fields by reflection, as a scene file would.
 * Tests then drive a single-key requester, a list requester or an update listener and wait for
 * results with StubServer.RunFramesUntil. The sent counter tells a server round trip from an
 * answer served by the database.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Pulp;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

namespace Tests
{
    public class PulpWebDataBaseTests : EngineTest, IClassFixture<StubServer>
    {
        /// <summary>An entity type of the stub server's data file (key: its id).</summary>
        [Serializable]
        public class Item
        {
            /// <summary>
            /// The entity key: ItemsRequester reads it from here, and ItemRequester treats 0 as no
            /// key.
            /// </summary>
            public ulong id;
            public string name;
        }

        public class ItemEvent : UnityEvent<Item>
        {
        }

        public class ItemsEvent : UnityEvent<List<Item>>
        {
        }

        public class ItemRequester : DataBaseItemRequester<ulong, Item, ItemEvent>
        {
            /// <summary>
            /// Key 0 is rejected as invalid; every other key is accepted.
            /// </summary>
            public override bool IsValidKey(ulong key) => key != 0;
        }

        public class ItemsRequester : DataBaseItemsListRequester<ulong, Item, List<Item>, ItemsEvent>
        {
            public override ulong GetKey(Item entity) => entity.id;
        }

        readonly StubServer server;
        UnityWebRequestExecutor executor;
        JsonBasedHttpDataBaseEntityProvider provider;
        /// <summary>
        /// Incremented by the executor's onRequestSent listener; a fresh test instance starts it at
        /// 0.
        /// </summary>
        int sent;

        public PulpWebDataBaseTests(StubServer server)
        {
            this.server = server;
        }

        CompositePath Url(string path)
        {
            var root = ScriptableObject.CreateInstance<CompositePath>();
            // The trailing '/' is trimmed before the path below is joined onto the server root.
            root.m_path = server.Url.TrimEnd('/');
            var url = ScriptableObject.CreateInstance<CompositePath>();
            url.m_default = root;
            url.m_path = path;
            url.m_type = CompositePath.Type.None;
            return url;
        }

        /// <summary>Sets a [SerializeField] private field, as the scene file does.</summary>
        static void Set(object target, string field, object value)
        {
            // GetField returns null for an unknown name, so a misspelled field ends in a
            // NullReferenceException here.
            target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);
        }

        /// <summary>The scene: an executor, and the default DataBase with a collection of Items asked to the server.</summary>
        DataBase Scene<STORAGE>() where STORAGE : DataBaseEntityStorage
        {
            executor = Build<UnityWebRequestExecutor>("Executor");
            // AlwaysSetAsDefault is set before activation on both the executor and the database,
            // as the other tests' scenes do for their executors.
            executor.awakeAction = DefaultableBehaviourAwakeAction.AlwaysSetAsDefault;
            // Every request the executor sends bumps sent, which the tests use to check whether
            // the server was asked again.
            executor.onRequestSent.AddListener(r => sent++);
            DataBase db = Build<DataBase>("DataBase");
            db.awakeAction = DefaultableBehaviourAwakeAction.AlwaysSetAsDefault;
            DataBaseEntityCollection items = Build<DataBaseEntityCollection>("Items", db.transform);
            provider = items.gameObject.AddComponent<JsonBasedHttpDataBaseEntityProvider>();
            provider.entityType = new SerializableType(typeof(Item));
            provider.url = Url("entities/Item");
            // The provider and storage are private serialized fields of the collection, so they
            // are set through reflection.
            Set(items, "provider", provider);
            Set(items, "storage", items.gameObject.AddComponent<STORAGE>());
            items.gameObject.SetActive(true);
            executor.gameObject.SetActive(true);
            db.gameObject.SetActive(true);
            return db;
        }

        /// <summary>The scene with an active requester of Items.</summary>
        ItemRequester RequesterScene()
        {
            // The dictionary storage keeps fetched entities, which is what lets a second request
            // be served without the server.
            Scene<DictionaryDatabaseEntityStorage>();
            ItemRequester requester = Build<ItemRequester>("Requester");
            requester.gameObject.SetActive(true);
            return requester;
        }

        [Fact]
        public void ARequesterGetsAnEntityFromTheServerOnceThenFromTheDataBase()
        {
            ItemRequester requester = RequesterScene();
            var got = new List<Item>();
            requester.onSuccess.AddListener(got.Add);

            // The first request for key 2 has to go to the server.
            requester.Request(2);
            Assert.True(StubServer.RunFramesUntil(() => got.Count == 1));
            // Asked again, key 2 is expected to come from the database's storage.
            requester.Request(2);
            // Three extra frames give a second send the time to happen if one were made.
            EngineHost.RunFrames(3);

            Assert.Equal("Second item", got[0].name);
            Assert.Equal(2, got.Count);
            // Both answers are the same object, and sent stays at 1, so the second request never
            // reached the server.
            Assert.Same(got[0], got[1]);
            Assert.Equal(1, sent);
        }

        [Fact]
        public void ARequesterAskedForAnotherKeyThenBackForTheOneInFlightGetsThatEntity()
        {
            ItemRequester requester = RequesterScene();
            var got = new List<Item>();
            requester.onSuccess.AddListener(got.Add);
            requester.Request(2);
            // One frame puts the request for key 2 in flight.
            EngineHost.RunFrame();

            requester.Request(1);
            // Switching to key 1 and straight back to key 2 must still end with the entity for key
            // 2.
            requester.Request(2);

            Assert.True(StubServer.RunFramesUntil(() => got.Count == 1));
            Assert.Equal("Second item", got[0].name);
        }

        [Fact]
        public void JsonTextsReadBackWhatWasWritten()
        {
            // A string with quotes and a newline must survive a ToJson/FromJson round trip.
            Assert.Equal("say \"hi\"\n", JsonUtils.FromJson<string>(JsonUtils.ToJson("say \"hi\"\n", false)));
            // A float, a null and a bool serialize compactly as a JSON array.
            Assert.Equal("[1.5,null,true]", JsonUtils.ToJson(new object[] { 1.5f, null, true }, false));
        }

        [Fact]
        public void AListRequesterGetsTheFoundEntitiesInKeyOrderInOneBatch()
        {
            // This test uses the weak dictionary storage instead of the plain dictionary one.
            Scene<WeakDictionaryDatabaseEntityStorage>();
            ItemsRequester requester = Build<ItemsRequester>("Requester");
            requester.gameObject.SetActive(true);
            List<Item> got = null;
            requester.onRequestDone.AddListener(list => got = list);

            // Key 99 is not on the server, and 1 comes after 2 in the asked order.
            requester.Request(new ulong[] { 2, 99, 1 });

            Assert.True(StubServer.RunFramesUntil(() => got != null));
            // The unknown key is dropped and the rest keep the asked order (2, then 1) in one
            // batch, and the one-send check shows they came from a single request.
            Assert.Equal(new ulong[] { 2, 1 }, got.ConvertAll(i => i.id));
            Assert.Equal(1, sent);
        }

        [Fact]
        public void AnUpdateInARequestReplyChangesTheStoredEntityInPlace()
        {
            DataBase db = Scene<DictionaryDatabaseEntityStorage>();
            var types = ScriptableObject.CreateInstance<NamedTypesTable>();
            // The table maps the type name "Item" to this test's Item class through its
            // assembly-qualified name.
            JsonUtility.FromJsonOverwrite("{\"types\":[{\"name\":\"Item\",\"type\":{\"assemblyQualifiedName\":\"" + typeof(Item).AssemblyQualifiedName + "\"}}]}", types);
            DataBaseUpdatesWebRequestListener listener = Build<DataBaseUpdatesWebRequestListener>("Updates");
            // The listener's executor, database and types table are private fields, filled the way
            // the scene file would fill them.
            Set(listener, "executor", executor);
            Set(listener, "dataBase", db);
            Set(listener, "typesDefinition", types);
            listener.gameObject.SetActive(true);
            DataBaseUpdateWebRequest handled = null;
            listener.onRequestHandled.AddListener(r => handled = r);
            Item item = null;
            // Entity 1 is loaded first, so the update has a stored instance to change.
            db.Request<Item>(1ul, r => item = r.Value, e => { });
            Assert.True(StubServer.RunFramesUntil(() => item != null));

            // The form names the key and carries a partial JSON value holding only the new name.
            var form = new Dictionary<string, string> { { "key", "1" }, { "value", "{\"name\":\"Renamed\"}" } };
            DataBaseUpdateWebRequest update = WebRequestFactory.Make<DataBaseUpdateWebRequest>(HttpMethod.Post, Url("entities/Item/update"), null, form, null, r => { });
            // The update goes through the same executor the listener watches, so its reply reaches
            // the listener.
            executor.Execute(update);

            Assert.True(StubServer.RunFramesUntil(() => handled != null));
            Assert.Same(update, handled);
            Assert.Equal("Renamed", item.name);
            Assert.True(db.TryGetImmediate(1ul, out Item stored));
            // The entity received earlier was renamed, and the database still stores that same
            // object rather than a replacement.
            Assert.Same(item, stored);
        }

        [Fact]
        public void AnUnknownKeyOrAReplyWithoutJsonEndsTheRequestInError()
        {
            ItemRequester requester = RequesterScene();
            var errors = new List<string>();
            requester.onError.AddListener(errors.Add);

            // The server does not know key 99; its error text is checked as "Not found".
            requester.Request(99);
            Assert.True(StubServer.RunFramesUntil(() => errors.Count == 1));
            // Pointing the provider at a plain text file makes the reply for key 1 carry no JSON,
            // which must also end in an error.
            provider.url = Url("files/empty.txt");
            requester.Request(1);
            Assert.True(StubServer.RunFramesUntil(() => errors.Count == 2));

            Assert.Equal("Not found", errors[0]);
        }
    }
}
