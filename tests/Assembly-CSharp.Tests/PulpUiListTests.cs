using System.Collections.Generic;
using System.Linq;
using Pulp;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class PulpUiListTests : PulpUiTest
    {
        // Scene scripts closing the generic components.
        public class IntListItemSelector : ListItemSelector<int, IntEvent, IntDisplayer, IntListDisplayer> { }
        public class IntMultiSelector : ItemsMultiSelector<int, IntEvent> { }
        public class EvenNumbers : ItemsListFilter<int, List<int>, IntListEvent>
        {
            public override void Filter(int[] source, UnityAction<List<int>> callback) => callback(source.Where(i => i % 2 == 0).ToList());
        }

        [Fact]
        public void ClickingARowSelectsItsItemAndMarksOnlyThatRow()
        {
            // Rows use Select, so tapping a row always selects it and never unselects it.
            IntListDisplayer list = ListOf(switchOnClick: false);
            IntSelector selector = Build<IntSelector>("Selection");
            // The link sits on the selector's object and gets the list as its Target, so row
            // clicks reach this selector.
            IntListItemSelector link = selector.gameObject.AddComponent<IntListItemSelector>();
            link.Target = list;
            Activate(selector, list);
            // Items 1, 2, 3 become rows 0, 1, 2, in that order.
            list.SetItems(new[] { 1, 2, 3 });
            EngineHost.RunFrame();

            // Row 1 shows item 2, so tapping it makes 2 the selected item.
            EngineHost.Tap(Row(list, 1));
            Assert.Equal(2, selector.SelectedItem);
            // Only one row is marked at a time. Tapping row 2 next must clear row 1's mark.
            Assert.Equal(new[] { false, true, false }, Marks(list));
            EngineHost.Tap(Row(list, 2));
            Assert.Equal(new[] { false, false, true }, Marks(list));
        }

        [Fact]
        public void RowsOfAMultiSelectorSwitchTheirOwnSelection()
        {
            // With switchOnClick the rows call SwitchSelection, so a second tap on a row unselects
            // it.
            IntListDisplayer list = ListOf(switchOnClick: true);
            IntMultiSelector selector = list.gameObject.AddComponent<IntMultiSelector>();
            Activate(list);
            list.SetItems(new[] { 1, 2, 3 });
            EngineHost.RunFrame();

            EngineHost.Tap(Row(list, 0));
            EngineHost.Tap(Row(list, 2));
            // The order of the selected items is not part of the contract, so they are sorted
            // before comparing.
            Assert.Equal(new[] { 1, 3 }, selector.SelectedItems.OrderBy(i => i));
            Assert.Equal(new[] { true, false, true }, Marks(list));
            // Tapping row 0 again unselects 1 and leaves 3 selected.
            EngineHost.Tap(Row(list, 0));
            Assert.Equal(new[] { false, false, true }, Marks(list));
        }

        [Fact]
        public void AFilterFeedsAListWithTheItemsItKeeps()
        {
            IntListDisplayer list = ListOf(switchOnClick: false);
            EvenNumbers filter = Build<EvenNumbers>("Filter");
            // The list only ever shows what the filter hands to onRefresh.
            filter.onRefresh.AddListener(list.SetItems);
            Activate(list, filter);
            // Of 1 to 6, only 2, 4 and 6 pass the even-number filter.
            filter.SetItems(new[] { 1, 2, 3, 4, 5, 6 });
            EngineHost.RunFrame();
            Assert.Equal(new[] { "2", "4", "6" }, Texts(list));

            // Turning Apply off makes the filter pass its source through unchanged, once a frame
            // has run.
            filter.Apply = false;
            EngineHost.RunFrame();
            Assert.Equal(new[] { "1", "2", "3", "4", "5", "6" }, Texts(list));
        }

#pragma warning disable CS0612, CS0618 // the honorific drop-down is obsolete
        [Fact]
        public void TheHonorificDropDownShowsLocalizedChoicesAndKeepsTheOneClicked()
        {
            LocalizedHonorificsDropDownList dropDown = HonorificDropDown();
            Activate(dropDown);
            EngineHost.RunFrame();
            // French is the default language, so the first texts are in French.
            Assert.Equal(new[] { "Monsieur", "Docteur" }, Texts(dropDown.container));

            // No frame runs here: changing the language must relabel the options at once.
            Localization.SelectedLanguageId = "en";
            Assert.Equal(new[] { "Mister", "Doctor" }, Texts(dropDown.container));
            // Child 1 is the second option, Doctor. Picking an option also closes the list.
            EngineHost.Tap(dropDown.container.GetChild(1).gameObject);
            Assert.Equal(Honorific.Doctor, dropDown.SelectedValue);
            Assert.False(dropDown.container.gameObject.activeSelf);
            dropDown.SwitchListVisibility();
            Assert.True(dropDown.container.gameObject.activeSelf);
        }

        [Fact]
        public void TheHonorificDropDownShowsAndReportsTheOneClicked()
        {
            LocalizedHonorificsDropDownList dropDown = HonorificDropDown();
            dropDown.selectedItemDisplayer = Build<LocalizedHonorificDisplayer>("Shown", dropDown.transform);
            var picked = new List<Honorific>();
            dropDown.onSelectedItemChanged.AddListener(item => picked.Add(item.value));
            Activate(dropDown);
            EngineHost.RunFrame();

            // The change is reported exactly once, and the selected-item displayer shows the same
            // value.
            EngineHost.Tap(dropDown.container.GetChild(1).gameObject);
            Assert.Equal(new[] { Honorific.Doctor }, picked);
            Assert.Equal(Honorific.Doctor, dropDown.selectedItemDisplayer.Item.value);
        }

        /// <summary>A drop-down of Mister and Doctor, each option a button that selects it.</summary>
        static LocalizedHonorificsDropDownList HonorificDropDown()
        {
            GameObject option = EngineHost.NewPrefab("Option", typeof(RectTransform), typeof(LocalizedHonorificsDropDownListElement),
                typeof(DisplayLocalizedHonorificText), typeof(Button));
            var element = option.GetComponent<LocalizedHonorificsDropDownListElement>();
            // The listener is persistent because Unity copies only serialized listeners when it
            // instantiates the prefab. A listener added at run time would be lost on each option.
            EngineHost.AddPersistentVoidListener(option.GetComponent<Button>().onClick, element.Select);
            LocalizedHonorificsDropDownList dropDown = Build<LocalizedHonorificsDropDownList>("Honorific");
            var choices = dropDown.gameObject.AddComponent<SimpleLocalizedHonorificsProvider>();
            // "items" is a serialized field that the test can only reach through Set.
            Set(choices, "items", new List<LocalizedHonorific> { new LocalizedHonorific(Honorific.Mister, true), new LocalizedHonorific(Honorific.Doctor, true) });
            dropDown.itemsProvider = choices;
            var elements = dropDown.gameObject.AddComponent<SimpleLocalizedHonorificsDropDownListElementsProvider>();
            elements.elementPrefab = element;
            dropDown.displayersProvider = elements;
            dropDown.container = new GameObject("Options", typeof(RectTransform)).transform;
            dropDown.container.SetParent(dropDown.transform, false);
            return dropDown;
        }
#pragma warning restore CS0612, CS0618

        [Fact]
        public void ADropDownShowsItsItemsAndReportsTheOnePicked()
        {
            IntDropDown sizes = Build<IntDropDown>("Sizes");
            // Each item is written through the format, so 10 becomes "10 cm".
            sizes.format = "{0} cm";
            sizes.Options = new List<int> { 10, 20, 30 };
            var picked = new List<int>();
            sizes.onSelected.AddListener(picked.Add);
            Activate(sizes);
            EngineHost.RunFrame();
            Dropdown dropdown = sizes.GetComponent<Dropdown>();
            Assert.Equal(new[] { "10 cm", "20 cm", "30 cm" }, dropdown.options.Select(o => o.text));

            // Setting the widget's value raises its change event, so index 2 reports 30.
            dropdown.value = 2;
            Assert.Equal(30, picked.Last());
            Assert.Equal(30, sizes.SelectedItem);

            FloatDropDown ratios = Build<FloatDropDown>("Ratios");
            ratios.Options = new List<float> { 0.1f, 0.3f };
            Activate(ratios);
            EngineHost.RunFrame();
            // The sum is computed in float arithmetic and must select the 0.3f option at index 1.
            ratios.SelectedItem = 0.1f + 0.2f;
            Assert.Equal(1, ratios.SelectedIndex);
        }

        // Faults

        [Fact]
        public void ADropDownSelectionMadeInCodeIsReportedOnce()
        {
            IntDropDown sizes = Build<IntDropDown>("Sizes");
            sizes.Options = new List<int> { 10, 20, 30 };
            Activate(sizes);
            EngineHost.RunFrame();
            var picked = new List<int>();
            // The listener is added after the first frame, so the initial selection is not
            // counted.
            sizes.onSelected.AddListener(picked.Add);

            // One change made in code must give one report and move the widget to index 1.
            sizes.SelectedItem = 20;
            Assert.Equal(new[] { 20 }, picked);
            Assert.Equal(1, sizes.GetComponent<Dropdown>().value);
        }

        [Fact]
        public void ADropDownKeepsThePickedItemWhenItsOptionsAreReplaced()
        {
            IntDropDown sizes = Build<IntDropDown>("Sizes");
            sizes.Options = new List<int> { 10, 20, 30 };
            Activate(sizes);
            EngineHost.RunFrame();
            Dropdown dropdown = sizes.GetComponent<Dropdown>();
            // Index 1 picks 20.
            dropdown.value = 1;

            // 5 is put in front, so 20 moves from index 1 to index 2 and must stay picked.
            sizes.Options = new List<int> { 5, 10, 20, 30 };
            EngineHost.RunFrame();
            Assert.Equal(20, sizes.SelectedItem);
            Assert.Equal(2, dropdown.value);
        }

        [Fact]
        public void AMarkFollowsEachItemItsViewShowsInTurn()
        {
            IntSelector selector = Build<IntSelector>("Selection");
            IntDisplayer view = Build<IntDisplayer>("View", selector.transform);
            view.Item = 1;
            var selectable = view.gameObject.AddComponent<SelectableInt>();
            bool marked = false;
            selectable.onSelected.AddListener(() => marked = true);
            selectable.onDeselected.AddListener(() => marked = false);
            Activate(selector, view);
            EngineHost.RunFrame();
            // Item 2 is selected before the view shows it. The mark must follow whichever item the
            // view shows.
            selector.Select(2);

            view.Item = 2;
            Assert.True(marked);
            view.Item = 3;
            Assert.False(marked);
        }

        /// <summary>A list of rows, each showing its int with a button that selects (or switches) it and a mark shown while selected.</summary>
        static IntListDisplayer ListOf(bool switchOnClick)
        {
            GameObject row = EngineHost.NewPrefab("Row", typeof(RectTransform), typeof(IntDisplayer), typeof(DisplayIntText), typeof(SelectableInt), typeof(Button));
            var selectable = row.GetComponent<SelectableInt>();
            // Two method groups have no common type for the conditional operator, so one is cast
            // to UnityAction.
            EngineHost.AddPersistentVoidListener(row.GetComponent<Button>().onClick, switchOnClick ? (UnityAction)selectable.SwitchSelection : selectable.Select);
            GameObject mark = new GameObject("Mark");
            mark.transform.SetParent(row.transform, false);
            // The mark starts hidden so that unselected rows show none.
            mark.SetActive(false);
            // These listeners are persistent so they survive instantiation into every row.
            EngineHost.AddPersistentListener<bool>(selectable.onSelected, mark.SetActive, true);
            EngineHost.AddPersistentListener<bool>(selectable.onDeselected, mark.SetActive, false);
            IntListDisplayer list = Build<IntListDisplayer>("List");
            Set(list, "displayerPrefab", row.GetComponent<IntDisplayer>());
            return list;
        }

        static GameObject Row(Component list, int index) => list.transform.GetChild(index).gameObject;

        /// <summary>
        /// Each row must have a child named "Mark", or Find returns null here.
        /// </summary>
        static bool[] Marks(Component list) =>
            System.Linq.Enumerable.Range(0, list.transform.childCount).Select(i => list.transform.GetChild(i).Find("Mark").gameObject.activeSelf).ToArray();

        /// <summary>
        /// GetComponentsInChildren skips inactive objects by default, so hidden texts are not
        /// counted.
        /// </summary>
        static string[] Texts(Component list) => list.GetComponentsInChildren<Text>().Select(t => t.text).ToArray();
    }
}
