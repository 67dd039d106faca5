/*
 * Checks that voxel edits and path points recorded through one undo manager are undone and redone
 * a whole group at a time. Each test builds the manager and an undoable voxel editor aimed at an
 * octree through a filter, and sometimes a path; all of them point at the same manager. A group
 * opens with RegisterForUndo and closes with IncrementUndoManager or IncrementCurrentGroup. The
 * first test also wires undo and redo buttons whose interactable flag follows the manager's
 * availability events, and the last test checks how the saved group limit trims history.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class VoxelUndoTests : VoxelTest
    {
        /// <summary>A button wired to an undo manager action, greyed out by an availability listener.</summary>
        static Button HistoryButton<TListener>(string name, UnityAction click, UndoManager manager,
            System.Func<TListener, UnityEvent> available, System.Func<TListener, UnityEvent> unavailable) where TListener : MonoBehaviour
        {
            Button button = Build<Button>(name);
            EngineHost.AddPersistentListener(button.onClick, click);
            TListener listener = button.gameObject.AddComponent<TListener>();
            // The listener reaches the manager through its private serialized undoManager field,
            // which is set here as a scene file would set it.
            Serialize(listener, "undoManager", manager);
            // Each availability event is bound with a fixed argument, true for available and false
            // for unavailable, so the button is enabled or greyed out only when the listener
            // fires.
            EngineHost.AddPersistentListener<bool>(available(listener), v => button.interactable = v, true);
            EngineHost.AddPersistentListener<bool>(unavailable(listener), v => button.interactable = v, false);
            button.gameObject.SetActive(true);
            return button;
        }

        [Fact]
        public void UndoAndRedoButtonsStepThroughTheEditsOfEachPress()
        {
            UndoManager manager = Build<UndoManager>("UndoManager");
            manager.gameObject.SetActive(true);
            var svo = SparseVoxelOctree.CreateInstance(new vec3i(1, 1, 1), 2, 1, Vector3.zero);
            SvoFilter filter = Filter(svo);
            UndoableVoxelsEditor editor = Build<UndoableVoxelsEditor>("Editor");
            Serialize(editor, "target", filter);
            editor.undoManager = manager;
            VoxelsPath path = Build<VoxelsPath>("Path");
            path.undoManager = manager;
            editor.gameObject.SetActive(true);
            path.gameObject.SetActive(true);
            Button undo = HistoryButton<UndoAvailabilityListener>("Undo", manager.Undo, manager, l => l.onUndoAvailable, l => l.onUndoUnavailable);
            Button redo = HistoryButton<RedoAvailabilityListener>("Redo", manager.Redo, manager, l => l.onRedoAvailable, l => l.onRedoUnavailable);
            // After one frame both buttons are greyed out, since the history starts empty.
            EngineHost.RunFrame();
            Assert.False(undo.interactable || redo.interactable);

            // Two presses of a tool: each registers, edits, and closes its group on release.
            editor.RegisterForUndo();
            // A radius 1 sphere at (2,2,2) fills seven voxels, including the centre. The second
            // press empties the centre, leaving six.
            editor.SetAll(new VoxelsSphere(new vec3i(2, 2, 2), 1), true);
            path.AddPoint(new vec3i(2, 2, 2));
            editor.IncrementUndoManager();
            editor.RegisterForUndo();
            editor.Set(new vec3i(2, 2, 2), false);
            path.AddPoint(new vec3i(3, 3, 3));
            editor.IncrementUndoManager();
            EngineHost.RunFrame();
            Assert.Equal(6, Solid(svo).Count);
            Assert.True(undo.interactable);
            Assert.False(redo.interactable);

            // Each tap undoes one whole press, both its voxel edit and the path point added during
            // it. The first tap brings the centre back (7 voxels, 1 point), and the second clears
            // everything.
            EngineHost.Tap(undo.gameObject, Vector2.zero);
            Assert.Equal(7, Solid(svo).Count);
            Assert.Equal(1, path.PointCount);
            EngineHost.Tap(undo.gameObject, Vector2.zero);
            Assert.Empty(Solid(svo));
            Assert.Equal(0, path.PointCount);
            Assert.False(undo.interactable);
            Assert.True(redo.interactable);

            // Redo replays only the first press, so undo and redo are both available afterwards.
            EngineHost.Tap(redo.gameObject, Vector2.zero);
            Assert.Equal(7, Solid(svo).Count);
            Assert.Equal(new vec3i(2, 2, 2), path.GetPoint(0));
            Assert.True(undo.interactable && redo.interactable);
        }

        [Fact]
        public void UndoWhileAPressIsStillOpenTakesItsEditBack()
        {
            UndoManager manager = Build<UndoManager>("UndoManager");
            manager.gameObject.SetActive(true);
            SparseVoxelOctree svo = Ball();
            UndoableVoxelsEditor editor = Build<UndoableVoxelsEditor>("Editor");
            Serialize(editor, "target", Filter(svo));
            editor.undoManager = manager;
            editor.gameObject.SetActive(true);
            EngineHost.RunFrame();

            editor.RegisterForUndo();
            editor.Set(new vec3i(2, 2, 2), false);
            // Undo is called while the group is still open, with no IncrementUndoManager, and it
            // still restores the emptied voxel, bringing the ball back to its 19 solid voxels.
            manager.Undo();
            Assert.Equal(19, Solid(svo).Count);
        }

        [Fact]
        public void UndoingAPressThatFilledAVoxelAndEmptiedItAgainLeavesItEmpty()
        {
            UndoManager manager = Build<UndoManager>("UndoManager");
            manager.gameObject.SetActive(true);
            SparseVoxelOctree svo = Ball();
            UndoableVoxelsEditor editor = Build<UndoableVoxelsEditor>("Editor");
            Serialize(editor, "target", Filter(svo));
            editor.undoManager = manager;
            editor.gameObject.SetActive(true);
            EngineHost.RunFrame();

            editor.RegisterForUndo();
            // Filling and then emptying the same voxel in one press must undo to the state before
            // the press, so (0,0,0) ends empty and the count stays at the ball's 19.
            editor.Set(new vec3i(0, 0, 0), true);
            editor.Set(new vec3i(0, 0, 0), false);
            editor.IncrementUndoManager();
            manager.Undo();
            Assert.Equal(19, Solid(svo).Count);
        }

        [Fact]
        public void MaxSavedGroupsPressesCanBeUndone()
        {
            UndoManager manager = Build<UndoManager>("UndoManager");
            Serialize(manager, "maxSavedGroups", 2);
            manager.gameObject.SetActive(true);
            VoxelsPath path = Build<VoxelsPath>("Path");
            path.undoManager = manager;
            path.gameObject.SetActive(true);
            // Four presses each add one point and close their group. With a limit of two groups,
            // only the last two can be undone, leaving points 0 and 1.
            for (int i = 0; i < 4; i++)
            {
                path.AddPoint(new vec3i(i, 0, 0));
                manager.IncrementCurrentGroup();
            }

            // PerformUndo returns false once no saved group is left, which ends the loop.
            while (manager.PerformUndo()) { }
            Assert.Equal(2, path.PointCount);
            // Redoing everything restores all four points. Lowering the limit to one then keeps
            // only the newest group, so undo removes a single point and three remain.
            while (manager.PerformRedo()) { }
            manager.MaxSavedGroups = 1;
            while (manager.PerformUndo()) { }
            Assert.Equal(3, path.PointCount);
        }
    }
}
