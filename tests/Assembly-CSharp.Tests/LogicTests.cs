/*
 * Wires UI and logic components with persistent listeners, as a scene would, and checks the chain
 * end to end. Button taps feed a counter, the counter's true event sets a bool state, and that
 * state's events toggle a panel. A second test checks the custom-base string writer on a large
 * value and on int.MinValue.
 */
using System.Collections.Generic;
using Pulp;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class LogicTests : EngineTest
    {
        [Fact]
        public void TheThirdTapUnlocksThePanel()
        {
            Button tap = Build<Button>("Tap");
            CounterTrigger counter = Build<CounterTrigger>("Counter");
            counter.Test = CounterTrigger.TestType.GreaterOrEqual;
            counter.TestValue = 3;
            BoolState unlocked = Build<BoolState>("Unlocked");
            GameObject panel = new GameObject("Panel");
            // Each tap adds 1, and with the GreaterOrEqual test at 3, only the third tap makes the
            // counter true.
            EngineHost.AddPersistentListener<int>(tap.onClick, counter.Increment, 1);
            EngineHost.AddPersistentVoidListener(counter.onTrue, unlocked.True);
            EngineHost.AddPersistentListener<bool>(unlocked.onTrue, panel.SetActive, true);
            EngineHost.AddPersistentListener<bool>(unlocked.onFalse, panel.SetActive, false);
            tap.gameObject.SetActive(true);
            counter.gameObject.SetActive(true);
            unlocked.gameObject.SetActive(true);
            // A new GameObject starts active, so this passes only if enabling the bool state sent
            // onFalse and hid the panel.
            Assert.False(panel.activeSelf);

            EngineHost.Tap(tap.gameObject);
            EngineHost.Tap(tap.gameObject);
            Assert.False(panel.activeSelf);
            EngineHost.Tap(tap.gameObject);
            Assert.True(panel.activeSelf);
        }

        [Fact]
        public void LargeAndMinimumValuesAreWrittenInTheCustomBase()
        {
            IntToCustomBaseStringEventTrigger letters = Build<IntToCustomBaseStringEventTrigger>("Letters");
            var written = new List<string>();
            letters.onInvoke.AddListener(written.Add);
            letters.gameObject.SetActive(true);

            letters.Invoke(308915776); // 26^6: B then six A
            // int.MinValue has no positive int counterpart, so this case checks the sign and
            // digits of the one value whose negation overflows.
            letters.Invoke(int.MinValue);

            Assert.Equal(new[] { "BAAAAAA", "-GYTISYY" }, written);
        }
    }
}
