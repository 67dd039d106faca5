/*
 * Checks input field helpers by typing text through the host: a clamped integer validator, submit
 * and reset components, and Tab navigation between fields. Components are added to inactive
 * objects and then enabled with Activate, so their settings and links are in place first.
 */
using System.Collections.Generic;
using Pulp;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class PulpUiInputTests : PulpUiTest
    {
        [Fact]
        public void ANumberFieldKeepsTypedNumbersWithinItsBounds()
        {
            InputField age = Build<InputField>("Age");
            var validator = age.gameObject.AddComponent<ClampedIntegerInputFieldValidator>();
            Set(validator, "max", 120L);
            validator.InputField = age;
            Activate(age);

            EngineHost.TypeText(age.gameObject, "150");
            // "150" is above the max of 120, so the validator writes 120 back into the field.
            Assert.Equal("120", age.text);
            age.text = "";
            EngineHost.TypeText(age.gameObject, "4x2");
            // The letter is dropped from "4x2", leaving 42, which is within bounds.
            Assert.Equal("42", age.text);
            validator.SetMax(30);
            EngineHost.RunFrame();
            // Lowering the max to 30 corrects the 42 already in the field on the next frame.
            Assert.Equal("30", age.text);
        }

        [Fact]
        public void AnUnreadableEntryFallsBackToTheLastCorrectedNumber()
        {
            InputField quantity = Build<InputField>("Quantity");
            var validator = quantity.gameObject.AddComponent<ClampedIntegerInputFieldValidator>();
            validator.Min = 1;
            validator.Max = 100;
            validator.InputField = quantity;
            Activate(quantity);

            EngineHost.TypeText(quantity.gameObject, "30");
            EngineHost.TypeText(quantity.gameObject, "0");
            // The expected 100 comes from "30" followed by "0", that is 300 clamped to the max of
            // 100.
            Assert.Equal("100", quantity.text);
            EngineHost.TypeText(quantity.gameObject, "x");
            // Typing "x" adds no readable number, so the field keeps the last corrected value,
            // 100.
            Assert.Equal("100", quantity.text);
        }

        [Fact]
        public void EnterSubmitsTheTypedTextAndAButtonClearsIt()
        {
            Build<EventSystem>("EventSystem").gameObject.SetActive(true);
            InputField message = Build<InputField>("Message");
            var sent = new List<string>();
            message.gameObject.AddComponent<InputFieldSubmit>().onSubmit.AddListener(sent.Add);
            Button clear = Build<Button>("Clear");
            EngineHost.AddPersistentVoidListener(clear.onClick, message.gameObject.AddComponent<ResetInputField>().Reset);
            Activate(message, clear);

            EngineHost.TypeText(message.gameObject, "hello");
            EngineHost.RunFrame();
            // The submit shows up in sent only after the frame runs.
            Assert.Equal(new[] { "hello" }, sent);
            EngineHost.RunFrame();
            EngineHost.TypeText(message.gameObject, " world", submit: false);
            EngineHost.Tap(clear.gameObject);
            EngineHost.RunFrame();
            // " world" is typed without submitting, so sent still holds only "hello", and the
            // Clear tap empties the field.
            Assert.Equal(new[] { "hello" }, sent);
            Assert.Equal("", message.text);
        }

        [Fact]
        public void TabMovesToTheNextFieldAndShiftTabBack()
        {
            EventSystem events = Build<EventSystem>("EventSystem");
            TabNavigationSupport tabs = Build<TabNavigationSupport>("Tabs");
            InputField first = Field("First", 0), second = Field("Second", 200);
            Activate(events, tabs, first, second);
            EngineHost.TypeText(first.gameObject, "Ann", submit: false);

            EngineHost.PressKey(KeyCode.Tab);
            EngineHost.RunFrame();
            // After Tab, the EventSystem selects the second field and that field gains focus.
            Assert.Equal(second.gameObject, events.currentSelectedGameObject);
            Assert.True(second.isFocused);
            EngineHost.RunFrame();
            // The extra frame above separates the first Tab press from the Shift-Tab press.
            EngineHost.SetKey(KeyCode.LeftShift, true);
            EngineHost.PressKey(KeyCode.Tab);
            EngineHost.RunFrame();
            Assert.Equal(first.gameObject, events.currentSelectedGameObject);
        }

        static InputField Field(string name, float x)
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.SetActive(false);
            InputField field = go.AddComponent<InputField>();
            var rt = (RectTransform)go.transform;
            rt.sizeDelta = new Vector2(160, 30);
            // The fields are 160 wide at x 0 and x 200, so Second lies to the right of First
            // without overlapping it.
            rt.anchoredPosition = new Vector2(x, 0);
            return field;
        }
    }
}
