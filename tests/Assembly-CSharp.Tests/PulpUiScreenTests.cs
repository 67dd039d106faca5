using System.Collections.Generic;
using System.Linq;
using Pulp;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class PulpUiScreenTests : PulpUiTest
    {
        [Fact]
        public void AViewStackShowsOneChildAtATime()
        {
            ViewStack tabs = Build<ViewStack>("Tabs");
            GameObject[] views = { View("A", tabs), View("B", tabs), View("C", tabs) };
            // "selectedView" is a serialized field set through Set, so view A is the first one
            // selected.
            Set(tabs, "selectedView", views[0]);
            Button next = Build<Button>("Next", views[0].transform);
            ParentViewStackController controller = next.gameObject.AddComponent<ParentViewStackController>();
            EngineHost.AddPersistentListener<bool>(next.onClick, controller.SelectNext, false);
            ViewStackListener listener = Build<ViewStackListener>("Listener");
            listener.Target = tabs;
            int changes = 0;
            listener.onSelectedViewChanged.AddListener(() => changes++);
            SpecificViewSelectionListener onB = Build<SpecificViewSelectionListener>("OnB");
            Set(onB, "viewStack", tabs);
            Set(onB, "view", views[1]);
            var seen = new List<string>();
            onB.onViewSelected.AddListener(() => seen.Add("B shown"));
            onB.onViewDeselected.AddListener(() => seen.Add("B hidden"));
            Activate(tabs, next, listener, onB);
            EngineHost.RunFrame();
            // Only the selected child is active. A is shown and the others are hidden.
            Assert.Equal(new[] { true, false, false }, views.Select(v => v.activeSelf));

            EngineHost.Tap(next.gameObject);
            Assert.Equal(new[] { false, true, false }, views.Select(v => v.activeSelf));
            // Activating a child directly makes it the selected view on the next frame and hides
            // the others.
            views[2].SetActive(true);
            EngineHost.RunFrame();
            Assert.Equal(new[] { false, false, true }, views.Select(v => v.activeSelf));
            // With false, SelectNext stays on the last view. With true, it wraps around to the
            // first.
            tabs.SelectNext(false);
            Assert.Equal(views[2], tabs.SelectedView);
            tabs.SelectNext(true);
            Assert.Equal(views[0], tabs.SelectedView);
            // B is reported hidden at start, shown after the tap, and hidden again when C is
            // shown.
            Assert.Equal(new[] { "B hidden", "B shown", "B hidden" }, seen);
            // Four changes: the first selection, then A to B, B to C and C to A. SelectNext(false)
            // on C changes nothing.
            Assert.Equal(4, changes);
        }

        [Fact]
        public void ANavigatorGoesToScreensAndBack()
        {
            UiNavigator navigator = Build<UiNavigator>("Navigator");
            UiScreen home = Build<UiScreen>("Home", navigator.transform), settings = Build<UiScreen>("Settings", navigator.transform);
            navigator.screens = new[] { home, settings };
            navigator.startScreen = home;
            Button open = Build<Button>("Open", home.transform);
            open.gameObject.AddComponent<SwitchScreenOnClick>().targetScreen = settings;
            Button back = Build<Button>("Back", settings.transform);
            back.gameObject.AddComponent<UiNavigationBack>().navigator = navigator;
            EngineHost.AddPersistentVoidListener(back.onClick, back.GetComponent<UiNavigationBack>().Back);
            Activate(open, back, navigator);
            EngineHost.RunFrame();
            Assert.True(home.gameObject.activeSelf);
            Assert.False(settings.gameObject.activeSelf);

            EngineHost.Tap(open.gameObject);
            Assert.False(home.gameObject.activeSelf);
            Assert.True(settings.gameObject.activeSelf);
            EngineHost.Tap(back.gameObject);
            Assert.True(home.gameObject.activeSelf);
            Assert.False(settings.gameObject.activeSelf);
        }

        [Fact]
        public void StepChangesAreRedirectedAndTriggerTheirEvents()
        {
            StepsManager steps = Build<StepsManager>("Steps");
            // This becomes the default manager, so triggers with no manager of their own follow
            // it.
            steps.awakeAction = DefaultableBehaviourAwakeAction.AlwaysSetAsDefault;
            // Only steps 0, 1 and 3 are allowed.
            steps.gameObject.AddComponent<AuthorizedSteps>().authorizedSteps = new List<int> { 0, 1, 3 };
            ViewStack pages = Build<ViewStack>("Pages");
            GameObject[] views = { View("Intro", pages), View("Form", pages) };
            StepDependentSelectedView page = Build<StepDependentSelectedView>("Page");
            page.viewStack = pages;
            page.stepByStepView = views.ToList();
            var log = new List<string>();
            SpecificStepsTrigger specific = Build<SpecificStepsTrigger>("Specific");
            specific.steps.Add(new SpecificStepsTrigger.Entry { step = 1 });
            specific.steps[0].onEnterStep.AddListener(() => log.Add("enter form"));
            specific.steps[0].onExitStep.AddListener(() => log.Add("exit form"));
            StepChangeTrigger change = Build<StepChangeTrigger>("Change");
            change.onEnterStep.AddListener(s => log.Add("step " + s));
            Activate(steps, pages, page, specific, change);
            EngineHost.RunFrame();
            Assert.True(views[0].activeSelf);

            steps.NextStep();
            Assert.True(views[1].activeSelf);
            Assert.False(views[0].activeSelf);
            // Step 2 is not allowed, so NextStep from step 1 stays on step 1 and logs nothing.
            steps.NextStep();
            Assert.Equal(1, steps.CurrentStep);
            // Step 3 has no view in stepByStepView, so no view is left selected.
            steps.CurrentStep = 3;
            Assert.Null(pages.SelectedView);
            Assert.Equal(new[] { "step 0", "enter form", "step 1", "exit form", "step 3" }, log);
        }

        // Faults

        [Fact]
        public void AnInspectorEditOfAViewStackRaisesNoChangeOfItsOwn()
        {
            ViewStack tabs = Build<ViewStack>("Tabs");
            GameObject a = View("A", tabs);
            View("B", tabs);
            Set(tabs, "selectedView", a);
            int changes = 0;
            tabs.onSelectedViewChanged.AddListener(() => changes++);
            Activate(tabs);
            EngineHost.RunFrame();
            // Events raised during start are not counted.
            changes = 0;

            // Calling OnValidate the way an inspector edit does must raise no change and keep A
            // shown.
            tabs.SendMessage("OnValidate");
            Assert.Equal(0, changes);
            Assert.True(a.activeSelf);
        }

        [Fact]
        public void AListenerMovedToAnotherStepsManagerIsToldOnce()
        {
            StepsManager first = Build<StepsManager>("First");
            first.awakeAction = DefaultableBehaviourAwakeAction.AlwaysSetAsDefault;
            StepsManager second = Build<StepsManager>("Second");
            var followsDefault = new List<string>();
            StepChangeTrigger onDefault = Build<StepChangeTrigger>("OnDefault");
            onDefault.onExitStep.AddListener(s => followsDefault.Add("exit " + s));
            onDefault.onEnterStep.AddListener(s => followsDefault.Add("enter " + s));
            var followsFirst = new List<string>();
            StepChangeTrigger onFirst = Build<StepChangeTrigger>("OnFirst");
            Set(onFirst, "stepsManager", first);
            onFirst.onEnterStep.AddListener(s => followsFirst.Add("enter " + s));
            Activate(first, second, onDefault, onFirst);
            EngineHost.RunFrame();
            // Only the second manager moves to step 2. The first manager stays the default.
            second.CurrentStep = 2;

            second.SetAsDefault();
            // The default manager starts at -1 and enters 0. Making the second manager the default
            // reports leaving 0 and entering 2.
            Assert.Equal(new[] { "exit -1", "enter 0", "exit 0", "enter 2" }, followsDefault);
            onFirst.StepsManager = second;
            // Being moved to the second manager gives one "enter 2", with no repeat of "enter 0".
            Assert.Equal(new[] { "enter 0", "enter 2" }, followsFirst);
        }

        static GameObject View(string name, Component stack)
        {
            var view = new GameObject(name);
            // With false, the view keeps its local position under the stack.
            view.transform.SetParent(stack.transform, false);
            return view;
        }
    }
}
