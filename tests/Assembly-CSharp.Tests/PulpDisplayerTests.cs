/*
 * Checks displayer components, which hold an Item and push it to view components. Views are built
 * as children of their displayer before Activate. The tests read back the Text or onDisplay output
 * after changing the item, the list window or the displayed transform.
 */
using System.Collections.Generic;
using System.Linq;
using Pulp;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class PulpDisplayerTests : PulpUiTest
    {
        [Fact]
        public void AnIntDisplayersItemIsShownInItsTextAndFollowsChanges()
        {
            IntDisplayer score = Build<IntDisplayer>("Score");
            // No field links the label to the score; only the parent given here connects them.
            DisplayIntText label = Build<DisplayIntText>("Label", score.transform);
            label.format = "Score: {0}";
            Activate(label, score);

            score.Item = 5;
            Assert.Equal("Score: 5", TextOf(label));
            score.Item = 12;
            Assert.Equal("Score: 12", TextOf(label));
        }

        [Fact]
        public void AnItemsListShowsAWindowOfItemsThroughDisplayerCopiesThenMoves()
        {
            GameObject row = EngineHost.NewPrefab("Row", typeof(RectTransform), typeof(IntDisplayer), typeof(DisplayIntText));
            IntListDisplayer list = Build<IntListDisplayer>("List");
            Set(list, "displayerPrefab", row.GetComponent<IntDisplayer>());
            list.MaxLength = 3;
            Activate(list);

            list.SetItems(new[] { 1, 2, 3, 4, 5, 6 });
            EngineHost.RunFrame();
            // With MaxLength 3, the first three of the six items are shown, one row copy each.
            Assert.Equal(new[] { "1", "2", "3" }, Rows(list));

            list.MoveOffset(2);
            EngineHost.RunFrame();
            // Moving the offset by 2 shows items 3 to 5.
            Assert.Equal(new[] { "3", "4", "5" }, Rows(list));
            list.MoveOffset(5);
            EngineHost.RunFrame();
            // A further move of 5 would leave fewer than three rows, so the expected window is the
            // last full one, items 4 to 6.
            Assert.Equal(new[] { "4", "5", "6" }, Rows(list));
        }

        [Fact]
        public void PropertyViewsShowTheDisplayedTransformAndWriteBackToIt()
        {
            Transform box = new GameObject("Box").transform;
            TransformDisplayer displayer = Build<TransformDisplayer>("Inspector");
            DisplayTransformLocalPosition position = Build<DisplayTransformLocalPosition>("Position", displayer.transform);
            var shown = new List<Vector3>();
            position.onDisplay.AddListener(shown.Add);
            Activate(displayer, position);
            displayer.Item = box;
            Assert.Equal(Vector3.zero, shown.Last());

            position.Set(new Vector3(1, 2, 3));
            // Set writes the box's local position at once, before any frame runs.
            Assert.Equal(new Vector3(1, 2, 3), box.localPosition);
            EngineHost.RunFrame();
            Assert.Equal(new Vector3(1, 2, 3), shown.Last());

            box.localPosition = new Vector3(4, 0, 0);
            // A change made directly on the box is picked up by the next frame and shown.
            EngineHost.RunFrame();
            Assert.Equal(new Vector3(4, 0, 0), shown.Last());
        }

        /// <summary>
        /// Every Text under the list is read in hierarchy order, which is the order of the rows.
        /// </summary>
        static string[] Rows(Component list) =>
            list.GetComponentsInChildren<Text>().Select(t => t.text).ToArray();
    }
}
