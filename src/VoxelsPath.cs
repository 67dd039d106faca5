/*
 * Holds an ordered list of voxel coordinates and raises onChange after every edit, registering
 * with an optional UndoManager before the list is altered. Undo works by whole-list snapshots:
 * GetCurrentState copies the points to an array, and RestoreState replaces the list with a given
 * one.
 */
using System.Collections.Generic;
using UnityEngine;

public class VoxelsPath : MonoBehaviour, IValueChangeNotifier, IUndoable
{
    public UndoManager undoManager;
    [SerializeField]
    private List<vec3i> points = new List<vec3i>();
    public UnityEngine.Events.UnityEvent onChange = new UnityEngine.Events.UnityEvent();

    public UnityEngine.Events.UnityEvent ValueChangeEvent
    {
        get { return onChange; }
    }

    public int PointCount
    {
        get { return points.Count; }
    }
    public IEnumerable<vec3i> Points
    {
        get { return points; }
        // Replaces the contents, and null leaves the list empty. Unlike the methods below, this
        // neither registers for undo nor raises onChange; the getter returns the live list.
        set
        {
            points.Clear();
            if (value != null)
            {
                foreach (var p in value)
                {
                    points.Add(p);
                }
            }
        }
    }

    private void OnValidate()
    {
        onChange.Invoke();
    }

    public vec3i GetPoint(int index)
    {
        return points[index];
    }
    public void SetPoint(int index, vec3i value)
    {
        // Registration comes before the change and onChange fires after it, so listeners see the
        // new list.
        if (undoManager != null)
            undoManager.Register(this);
        points[index] = value;
        onChange.Invoke();
    }
    public void AddPoint(vec3i point)
    {
        if (undoManager != null)
            undoManager.Register(this);
        points.Add(point);
        onChange.Invoke();
    }
    public void InsertPoint(int index, vec3i point)
    {
        if (undoManager != null)
            undoManager.Register(this);
        points.Insert(index, point);
        onChange.Invoke();
    }
    public void RemovePoint(int index)
    {
        if (undoManager != null)
            undoManager.Register(this);
        points.RemoveAt(index);
        onChange.Invoke();
    }
    public void RemovePoint(vec3i point)
    {
        if (undoManager != null)
            undoManager.Register(this);
        // Removes only the first equal point, and raises onChange even if none matched.
        points.Remove(point);
        onChange.Invoke();
    }
    public bool ContainsPoint(vec3i point)
    {
        return points.Contains(point);
    }
    public int IndexOf(vec3i point)
    {
        return points.IndexOf(point);
    }
    public void Clear()
    {
        if (undoManager != null)
            undoManager.Register(this);
        points.Clear();
        onChange.Invoke();
    }

    #region IUndoable members

    public object GetCurrentState(bool isFinalizingGroup)
    {
        // ToArray makes a separate copy, so later edits do not alter the snapshot.
        return points.ToArray();
    }
    public void RestoreState(object currentState, object newState, bool isUndo)
    {
        // Only newState is used; currentState and isUndo are ignored while the list is rebuilt
        // from the array.
        points.Clear();
        points.AddRange((vec3i[])newState);
        onChange.Invoke();
    }

    #endregion
}
