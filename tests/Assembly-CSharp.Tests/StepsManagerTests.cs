/*
 * Checks that a StepsManager drives StepDependentActiveState objects: each object is shown only
 * while the current step is in its activeSteps list. Moving to the next step and back switches the
 * objects with it.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class StepsManagerTests : EngineTest
    {
        [Fact]
        public void SettingTheStepShowsOnlyTheObjectsOfThatStep()
        {
            StepsManager steps = Build<StepsManager>("Steps");
            // The manager is set to always make itself the default, which the step-dependent
            // objects then use.
            steps.awakeAction = Pulp.DefaultableBehaviourAwakeAction.AlwaysSetAsDefault;
            StepDependentActiveState first = Build<StepDependentActiveState>("First");
            first.activeSteps = new List<int> { 0 };
            StepDependentActiveState second = Build<StepDependentActiveState>("Second");
            second.activeSteps = new List<int> { 1, 2 };
            steps.gameObject.SetActive(true);
            first.gameObject.SetActive(true);
            second.gameObject.SetActive(true);
            // A frame runs so that the objects take their states for step 0: first shows and
            // second hides.
            EngineHost.RunFrame();

            Assert.True(first.gameObject.activeSelf);
            Assert.False(second.gameObject.activeSelf);

            steps.NextStep();
            EngineHost.RunFrame();
            Assert.Equal(1, steps.CurrentStep);
            Assert.False(first.gameObject.activeSelf);
            Assert.True(second.gameObject.activeSelf);

            steps.PreviousStep(0);
            // The second call from step 0 leaves the step at 0, and the objects are checked with
            // no frame in between.
            steps.PreviousStep(0);
            Assert.Equal(0, steps.CurrentStep);
            Assert.True(first.gameObject.activeSelf);
            Assert.False(second.gameObject.activeSelf);
        }
    }
}
