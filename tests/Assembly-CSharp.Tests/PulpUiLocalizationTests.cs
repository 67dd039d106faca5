using System.Collections.Generic;
using System.Linq;
using ArabicSupport;
using Pulp;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class PulpUiLocalizationTests : PulpUiTest
    {
        [Fact]
        public void TextsComeFromTheCsvInTheLanguageChosenAndTheChoiceIsKept()
        {
            LocalizedText title = Build<LocalizedText>("Title");
            Set(title, "key", "honorific_doctor");
            LocalizedTextTrigger trigger = Build<LocalizedTextTrigger>("Trigger");
            trigger.Set("honorific_sister", "");
            var shown = new List<string>();
            trigger.onDisplay.AddListener(shown.Add);
            Activate(title, trigger);
            EngineHost.RunFrame();
            // French is the default. onDisplay fires on every change, so the last value is the one
            // shown.
            Assert.Equal("Docteur", TextOf(title));
            Assert.Equal("Sœur", shown.Last());

            // No frame runs: both the text and the trigger must update as soon as the language is
            // set.
            Localization.SelectedLanguageId = "en";
            Assert.Equal("Doctor", TextOf(title));
            Assert.Equal("Sister", shown.Last());

            // After a reset and a fresh start, the language chosen before must still be selected.
            EngineHost.Reset();
            StartLocalizationAgain();
            Assert.Equal("en", Localization.SelectedLanguageId);
        }

        [Fact]
        public void ArabicTextIsShapedAndLaidOutRightToLeft()
        {
            Localization.SelectedLanguageId = "ar";
            LocalizedText title = Build<LocalizedText>("Title");
            Set(title, "key", "honorific_doctor");
            // The text starts left-aligned. Arabic must switch it to right alignment.
            title.GetComponent<Text>().alignment = TextAnchor.UpperLeft;
            Activate(title);

            Assert.Equal(ArabicFixer.Fix("الدكتور", false, false), TextOf(title));
            // Shaping must actually change the string, not pass it through.
            Assert.NotEqual("الدكتور", TextOf(title));
            Assert.Equal(TextAnchor.UpperRight, title.GetComponent<Text>().alignment);
            Assert.True(title.GetComponent<FlipLines>().enabled);

            TextMesh sign = Build<TextMesh>("Sign");
            Fix3dTextCS fix = sign.gameObject.AddComponent<Fix3dTextCS>();
            fix.text = "الدكتور 12";
            Activate(sign);
            EngineHost.RunFrame();
            Assert.Equal(ArabicFixer.Fix("الدكتور 12", true, true), sign.text);
            // On 3D text, the digits 12 must come out as Arabic-Indic digits.
            Assert.Contains("١٢", sign.text);
        }

        [Fact]
        public void AFormattedTextFillsItsArguments()
        {
            UseResources("Localization");
            LocalizedFormattedText inbox = Build<LocalizedFormattedText>("Inbox");
            // The arguments are "Ann" and "0". SetArgument1 replaces the second of them.
            inbox.Set("inbox", "You have mail", new[] { "Ann", "0" });
            Activate(inbox);
            Assert.Equal("Hello Ann, you have 0 new messages", TextOf(inbox));

            inbox.SetArgument1(3);
            Assert.Equal("Hello Ann, you have 3 new messages", TextOf(inbox));
            Localization.SelectedLanguageId = "fr";
            Assert.Equal("Bonjour Ann, vous avez 3 nouveaux messages", TextOf(inbox));
        }

        // Faults

        [Fact]
        public void TheLanguageIsStoredUnderThePrefKeyOfTheConfig()
        {
            PlayerPrefs.SetString(Localization.Config.langPlayerPrefKey, "en");
            Assert.Equal("en", Localization.SelectedLanguageId);

            Localization.SelectedLanguageId = "ar";
            Assert.Equal("ar", PlayerPrefs.GetString(Localization.Config.langPlayerPrefKey));
        }

        [Fact]
        public void ASavedLanguageThatTheConfigNoLongerListsGivesWayToTheDefault()
        {
            PlayerPrefs.SetString(Localization.Config.langPlayerPrefKey, "de");
            // "de" is not in the config's list, so the default "fr" is used.
            Assert.Equal("fr", Localization.SelectedLanguageId);
        }

        [Fact]
        public void ACsvWithoutItsKeyColumnIsRefused()
        {
            UseResources("Localization");
            Localization.SelectedLanguageId = "fr";
            Assert.Contains(EngineHost.LogHistory, l => l.Contains("Invalid localization CSV file") && l.Contains("'English'"));
            // found starts true, so the assertion fails unless the callback runs and reports
            // false.
            bool found = true;
            Localization.TryGetText("Inbox", (ok, text) => found = ok);
            Assert.False(found);
        }

        [Fact]
        public void AnArabicTextCanBeSetBeforeItsObjectIsShown()
        {
            Localization.SelectedLanguageId = "ar";
            LocalizedText title = Build<LocalizedText>("Title");
            // The key is set while the object is still inactive. The Arabic shaping must still
            // apply once it is shown.
            title.Key = "honorific_doctor";
            Activate(title);
            Assert.Equal(ArabicFixer.Fix("الدكتور", false, false), TextOf(title));
        }
    }
}
