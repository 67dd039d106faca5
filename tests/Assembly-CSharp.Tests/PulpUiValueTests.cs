using System.Collections.Generic;
using System.Linq;
using Pulp;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class PulpUiValueTests : PulpUiTest
    {
        [Fact]
        public void SharedValueAssetsCarryAUserChoiceToEveryView()
        {
            BoolAsset sound = ScriptableObject.CreateInstance<BoolAsset>();
            Toggle toggle = Build<Toggle>("SoundToggle");
            // The toggle starts off, so the first tap turns it on and writes true into the asset.
            toggle.isOn = false;
            toggle.gameObject.AddComponent<BoolAssetDisplayer>().Item = sound;
            EngineHost.AddPersistentListener<bool>(toggle.onValueChanged, toggle.gameObject.AddComponent<DisplayBoolAssetValue>().Set);
            BoolAssetListener speaker = Build<BoolAssetListener>("Speaker");
            speaker.Target = sound;
            GameObject icon = new GameObject("Icon");
            EngineHost.AddPersistentListener<bool>(speaker.onValueChange, icon.SetActive);

            ColorAsset theme = ScriptableObject.CreateInstance<ColorAsset>();
            Button red = Build<Button>("Red");
            red.gameObject.AddComponent<ColorAssetDisplayer>().Item = theme;
            // The colour is stored with the persistent listener, so every click writes red.
            EngineHost.AddPersistentListener(red.onClick, red.gameObject.AddComponent<DisplayColorAssetColor>().Set, Color.red);
            ColorAssetListener header = Build<ColorAssetListener>("Header");
            header.Target = theme;
            Image background = header.gameObject.AddComponent<Image>();
            header.onValueChange.AddListener(c => background.color = c);
            Activate(toggle, speaker, red, header);
            Assert.False(icon.activeSelf);
            // An Image starts white, so white here means the theme has not changed its colour yet.
            Assert.Equal(Color.white, background.color);

            EngineHost.Tap(toggle.gameObject);
            Assert.True(sound.Value);
            Assert.True(icon.activeSelf);
            EngineHost.Tap(red.gameObject);
            Assert.Equal(Color.red, background.color);
        }

        [Fact]
        public void OnlyOneMemberOfAGroupIsActive()
        {
            GameObjectRefAsset current = ScriptableObject.CreateInstance<GameObjectRefAsset>();
            SingleActiveGroupManager manager = Build<SingleActiveGroupManager>("Panels");
            manager.Target = current;
            SingleActiveGroupMember a = Build<SingleActiveGroupMember>("A", manager.transform), b = Build<SingleActiveGroupMember>("B", manager.transform);
            a.Target = b.Target = current;
            GameObjectRefAssetListener title = Build<GameObjectRefAssetListener>("Title");
            title.Target = current;
            var titles = new List<string>();
            title.onItemChange.AddListener(go => titles.Add(go != null ? go.name : "none"));
            // Only A is activated, so A becomes the group's current object.
            Activate(manager, title, a);
            Assert.Equal(a.gameObject, current.Item);

            // Activating B must hide A. Setting ActiveObject back to A must hide B.
            b.gameObject.SetActive(true);
            Assert.False(a.gameObject.activeSelf);
            manager.ActiveObject = a.gameObject;
            Assert.True(a.gameObject.activeSelf);
            Assert.False(b.gameObject.activeSelf);
            // A null active object hides every member.
            manager.SetNullActiveObject();
            Assert.False(a.gameObject.activeSelf);
            // The title starts at none, then follows A, B and A, and ends at none.
            Assert.Equal(new[] { "none", "A", "B", "A", "none" }, titles);
        }

        [Fact]
        public void ObjectsRegisterThemselvesInASetThatViewsCount()
        {
            UnityObjectSet players = ScriptableObject.CreateInstance<UnityObjectSet>();
            UnityObjectSetDisplayer board = Build<UnityObjectSetDisplayer>("Board");
            board.Item = players;
            var counts = new List<int>();
            var count = Build<DisplayUnityObjectSetCount>("Count", board.transform);
            count.onDisplay.AddListener(counts.Add);
            GameObject waiting = new GameObject("Waiting");
            var isEmpty = Build<DisplayUnityObjectSetIsEmpty>("IsEmpty", board.transform);
            EngineHost.AddPersistentListener(isEmpty.onTrue, waiting.SetActive, true);
            EngineHost.AddPersistentListener(isEmpty.onFalse, waiting.SetActive, false);
            var ann = Build<SelfRegisteringUnityObjectSetItem>("Ann");
            var bob = Build<SelfRegisteringUnityObjectSetItem>("Bob");
            ann.TargetSet = bob.TargetSet = players;
            // The views start before any item registers, so the empty state is shown first.
            Activate(count, isEmpty, board);
            Assert.True(waiting.activeSelf);

            Activate(ann, bob);
            EngineHost.RunFrame();
            Assert.Equal(2, counts.Last());
            Assert.False(waiting.activeSelf);
            // A disabled item leaves the set, so the count drops from 2 to 1.
            bob.gameObject.SetActive(false);
            EngineHost.RunFrame();
            Assert.Equal(1, counts.Last());
            Assert.Equal(ann, Assert.Single(players));
        }

        [Fact]
        public void ATypedNicknameIsStoredInPlayerPrefsAndShown()
        {
            StringPlayerPref nickname = ScriptableObject.CreateInstance<StringPlayerPref>();
            // "key" and "defaultValue" are serialized fields set through Set.
            Set(nickname, "key", "nickname");
            Set(nickname, "defaultValue", "Guest");
            StringPlayerPrefDisplayer profile = Build<StringPlayerPrefDisplayer>("Profile");
            profile.Item = nickname;
            InputField input = Build<InputField>("Input", profile.transform);
            EngineHost.AddPersistentListener<string>(input.onEndEdit, input.gameObject.AddComponent<DisplayStringPlayerPrefValue>().Set);
            Text label = Build<Text>("Label", profile.transform);
            label.gameObject.AddComponent<DisplayStringPlayerPrefValue>().onDisplay.AddListener(s => label.text = s);
            Activate(input, label, profile);
            // Nothing has been stored yet, so the default "Guest" is shown.
            Assert.Equal("Guest", label.text);

            // The value is stored only after editing ends.
            EngineHost.TypeText(input.gameObject, "Ann");
            EngineHost.RunFrame();
            Assert.Equal("Ann", PlayerPrefs.GetString("nickname"));
            Assert.Equal("Ann", label.text);
        }

        [Fact]
        public void ASetupParameterHandsItsValueToTheScene()
        {
            StringSetupParameter greeting = Build<StringSetupParameter>("Greeting");
            Set(greeting, "paramValue", "Welcome");
            Text label = greeting.gameObject.AddComponent<Text>();
            greeting.onSetValue.AddListener(s => label.text = s);
            Activate(greeting);
            EngineHost.RunFrame();
            Assert.Equal("Welcome", label.text);

            // Setting the value in code raises onSetValue at once, with no frame in between.
            greeting.ParamValue = "Goodbye";
            Assert.Equal("Goodbye", label.text);
        }

        [Fact]
        public void ANamedTableLooksValuesUpByName()
        {
            NamedFloatsTable speeds = Table("{\"items\":[{\"name\":\"walk\",\"item\":1.5},{\"name\":\"run\",\"item\":4}]}");
            Assert.Equal(1.5f, speeds["walk"]);
            Assert.False(speeds.TryGetItem("fly", out _));

            // Scaling by 2 gives walk 1.5 to 3 and run 4 to 8.
            speeds.ScaleAllValues(2);
            Assert.Equal(3f, speeds["walk"]);
            Assert.Equal(8f, speeds["run"]);
        }

        // Faults

        [Fact]
        public void ScalingATableScalesADuplicatedNameOnce()
        {
            // Two entries share the name walk. Lookup gives 1.5, and 1.5 is scaled once to 3, not
            // twice to 6.
            NamedFloatsTable speeds = Table("{\"items\":[{\"name\":\"walk\",\"item\":1.5},{\"name\":\"walk\",\"item\":9}]}");
            speeds.ScaleAllValues(2);
            Assert.Equal(3f, speeds["walk"]);
        }

        [Fact]
        public void RemovingDestroyedItemsDropsTheObjectsThatWereDestroyed()
        {
            UnityObjectSet set = ScriptableObject.CreateInstance<UnityObjectSet>();
            GameObject ann = new GameObject("Ann"), bob = new GameObject("Bob");
            set.Add(ann);
            set.Add(bob);
            // DestroyImmediate destroys bob now, so the set already holds a destroyed object.
            Object.DestroyImmediate(bob);

            set.RemoveDestroyedItems();
            Assert.Equal(ann, Assert.Single(set));
        }

        /// <summary>A table asset as Unity loads it (its list deserialized).</summary>
        static NamedFloatsTable Table(string json)
        {
            NamedFloatsTable table = ScriptableObject.CreateInstance<NamedFloatsTable>();
            // JsonUtility cannot create a ScriptableObject, so the instance is created first and
            // then filled from the JSON.
            JsonUtility.FromJsonOverwrite(json, table);
            return table;
        }
    }
}
