/*
 * Keeps an ordered list of key vertices on one EditableMesh. Between each key point and the next,
 * it stores the intermediate vertices of an A* shortest path over the mesh's triangle edges. When
 * looping, the last key point also gets a path back to the first. Key points are persisted as
 * vertex ids in vertexIndices. After deserialization, and whenever the target's data or geometry
 * changes, they are resolved again against the target's vertex set and every segment is
 * recomputed. Each public edit registers with the undo manager before changing anything, then
 * raises onChange.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class VertexPath : MonoBehaviour, IUndoable, ISerializationCallbackReceiver {

    public UndoManager undoManager;

    [SerializeField] private EditableMesh target;
    [SerializeField] private bool loop;
    /// <summary>
    /// Serialized form of the key points, as each vertex's id. It is written by OnBeforeSerialize,
    /// and entries outside the target's vertex set are dropped when read back.
    /// </summary>
    [SerializeField] private int[] vertexIndices;

    public UnityEvent onChange = new UnityEvent();

    /// <summary>
    /// Runtime key points. The pathToNext of point i holds only the vertices strictly between it
    /// and the next key point, or null when there are none or no path was found.
    /// </summary>
    private List<Point> points = new List<Point>();

    /// <summary>
    /// The mesh whose events are currently subscribed. It is kept apart from target so that
    /// switching targets unsubscribes from the old mesh.
    /// </summary>
    private EditableMesh listenedTarget;

    #region Monobehaviour

    /// <summary>
    /// Recomputes every segment after an inspector edit. The closing segment exists only when
    /// looping with at least two points; otherwise the last point's path is cleared.
    /// </summary>
    private void OnValidate() {
        int p = points.Count - 1;
        for(int i = 0; i < p; i++) {
            points[i].pathToNext = GetIntermediateVertices(points[i].vertex, points[i + 1].vertex);
        }
        if(loop && p > 0) {
            points[p].pathToNext = GetIntermediateVertices(points[p].vertex, points[0].vertex);
        } else if(p >= 0) {
            points[p].pathToNext = null;
        }
        onChange.Invoke();
    }

    private void OnEnable() {
        StartListening();
    }

    private void OnDisable() {
        StopListening();
    }

    private void StartListening() {
        // Unsubscribing first keeps repeated calls from adding the listener twice.
        StopListening();
        if (target != null) {
            target.onDataChanged.AddListener(OnTargetChange);
            target.onGeometryChanged.AddListener(OnTargetChange);
            listenedTarget = target;
        }
        // Rebuilds at once so the key points match the mesh now being listened to.
        OnTargetChange();
    }
    
    private void StopListening() {
        if (listenedTarget != null) {
            listenedTarget.onDataChanged.RemoveListener(OnTargetChange);
            listenedTarget.onGeometryChanged.RemoveListener(OnTargetChange);
            listenedTarget = null;
        }
    }

    /// <summary>
    /// Writes the key points out as ids and reads them straight back. This resolves each key point
    /// by id against the target's current vertex set, drops ids now out of range, and recomputes
    /// all segments.
    /// </summary>
    private void OnTargetChange() {
        OnBeforeSerialize();
        OnAfterDeserialize();
        onChange.Invoke();
    }

    #endregion

    #region Main properties

    public EditableMesh Target {
        get { return target; }
        set {
            if (value != target) {
                target = value;
                // StartListening also rebuilds the key points from their ids against the new mesh.
                StartListening();
            }
        }
    }

    public bool Loop {
        get { return loop; }
        set {
            if (value != loop) {
                loop = value;
                int p = points.Count - 1;
                if (p > 0) {
                    // Only the last point's segment depends on looping. With a single point there
                    // is no closing segment to change.
                    points[p].pathToNext = value ? GetIntermediateVertices(points[p].vertex, points[0].vertex) : null;
                }
                onChange.Invoke();
            }
        }
    }

	#endregion

	#region Key points queries

    public int KeyPointsCount {
        get { return points.Count; }
    }

    public IEnumerable<VertexData> KeyPoints {
        get { return new Enumerable<VertexData>(EnumerateKeyPoints); }
    }

    public IEnumerator<VertexData> EnumerateKeyPoints() {
        int count = points.Count;
        for (int i = 0; i < count; i++) {
            yield return points[i].vertex;
        }
    }

    public IEnumerable<int> KeyPointsIndices {
        get { return new Enumerable<int>(EnumerateKeyPointsIndices); }
    }

    /// <summary>
    /// Yields each key point's position in the AllPoints sequence. For example, key points with 3
    /// and 2 intermediates after them give 0, 4 and 7.
    /// </summary>
    public IEnumerator<int> EnumerateKeyPointsIndices() {
        int index = 0;
        int count = points.Count;
        for (int i = 0; i < count; i++) {
            yield return index;
            index++;
            List<VertexData> pathToNext = points[i].pathToNext;
            if (pathToNext != null) {
                index += pathToNext.Count;
            }
        }
    }
    
    #endregion

    #region All points queries
    
    /// <summary>
    /// Counts key points plus intermediates. When the argument is false, the closing segment's
    /// intermediates are excluded, and at least one key point is expected. For example, keys A, B
    /// and C with paths of 2, 1 and 3 give 9 when looping and 6 when not.
    /// </summary>
    public int GetAllPointsCount(bool loop) {
        int count = points.Count;
        int totalCount = count;
        for (int i = 0; i < count; i++) {
            List<VertexData> pathToNext = points[i].pathToNext;
            totalCount += (pathToNext != null ? pathToNext.Count : 0);
        }
        if (!loop) {
            List<VertexData> pathToNext = points[count - 1].pathToNext;
            totalCount -= (pathToNext != null ? pathToNext.Count : 0);
        }
        return totalCount;
    }

    public IEnumerable<VertexData> AllPoints {
        get { return new Enumerable<VertexData>(EnumerateAllPoints); }
    }

    /// <summary>
    /// The last key point's path, when set, is the closing segment. The first key point is not
    /// repeated at the end.
    /// </summary>
    public IEnumerator<VertexData> EnumerateAllPoints() {
        int count = points.Count;
        for (int i = 0; i < count; i++) {
            Point p = points[i];
            yield return p.vertex;
            List<VertexData> pathToNext = p.pathToNext;
            if (pathToNext != null) {
                int vCount = pathToNext.Count;
                for (int j = 0; j < vCount; j++) {
                    yield return pathToNext[j];
                }
            }
        }
    }
    
    #endregion

    #region Key points handling
    
    public VertexData GetKeyPoint(int index) {
        return points[index].vertex;
    }

    public void SetKeyPoint(int index, VertexData value) {
        if (undoManager != null) {
            // Registering before the change lets the undo state capture the path as it was.
            // onChange fires even when the vertex is unchanged.
            undoManager.Register(this);
        }
        Point p = points[index];
        if (value != p.vertex) {
            p.vertex = value;
            UpdateIntermediateVerticesAround(index);
        }
        onChange.Invoke();
    }

    public void AddKeyPoint(VertexData point) {
		InsertKeyPoint(points.Count, point);
    }

	public void InsertKeyPoint(int index, VertexData point) {
        if (undoManager != null) {
            undoManager.Register(this);
        }
		// The new point starts with no path. The update below fills its own segment and the one
		// from its predecessor.
		points.Insert(index, new Point(point, null));
		UpdateIntermediateVerticesAround(index);
        onChange.Invoke();
    }

    public void RemovePoint(int index) {
        if (undoManager != null) {
            undoManager.Register(this);
        }
        InternalRemovePoint(index);
        onChange.Invoke();
    }

    /// <summary>
    /// Removes every key point on this vertex. Stepping i back re-checks the entry that shifted
    /// into the removed slot.
    /// </summary>
    public void RemovePoint(VertexData point) {
        if (undoManager != null) {
            undoManager.Register(this);
        }
        int count = points.Count;
        for (int i = 0; i < count; i++) {
            if (points[i].vertex == point) {
                InternalRemovePoint(i);
                count--;
                i--;
            }
        }
        onChange.Invoke();
    }

    /// <summary>
    /// Reconnects the segments next to the gap. Removing a middle point joins its neighbours.
    /// Removing the last point makes its predecessor close the loop or end the path. Removing the
    /// first point in a loop makes the last point close to the new first. Removing the first point
    /// of an open path needs no repair.
    /// </summary>
    private void InternalRemovePoint(int index) {
        points.RemoveAt(index);
        if (index > 0 && index < points.Count) {
            points[index - 1].pathToNext = GetIntermediateVertices(points[index - 1].vertex, points[index].vertex);
        } else if (index > 0) {
            points[index - 1].pathToNext = loop ? GetIntermediateVertices(points[index - 1].vertex, points[0].vertex) : null;
        } else if (loop) {
            int p = points.Count;
            if (p > 0) {
                points[p - 1].pathToNext = GetIntermediateVertices(points[p - 1].vertex, points[0].vertex);
            }
        }
    }

    public bool ContainsPoint(VertexData point) {
        return points.Exists(p => p.vertex == point);
    }
    
    public int IndexOf(VertexData point) {
        return points.FindIndex(p => p.vertex == point);
    }

    public void Clear() {
        if (undoManager != null) {
            undoManager.Register(this);
        }
        points.Clear();
        onChange.Invoke();
    }

    /// <summary>
    /// Recomputes the segment leaving index and the one entering it. For the last point of an open
    /// path, its own segment is left as is. For the first point in a loop, the entering segment
    /// comes from the last point.
    /// </summary>
    private void UpdateIntermediateVerticesAround(int index) {
        Point p = points[index];
        int lastIndex = points.Count - 1;
        if (index < lastIndex) {
            p.pathToNext = GetIntermediateVertices(p.vertex, points[index + 1].vertex);
        } else if (loop) {
            p.pathToNext = GetIntermediateVertices(p.vertex, points[0].vertex);
        }
        if (index > 0) {
            points[index - 1].pathToNext = GetIntermediateVertices(points[index - 1].vertex, p.vertex);
        } else if (loop) {
            points[lastIndex].pathToNext = GetIntermediateVertices(points[lastIndex].vertex, p.vertex);
        }
    }

    #endregion

    #region Intermediate vertices

    /// <summary>
    /// Straight-line distance between initial positions. A* uses it both as the edge cost and as
    /// the remaining-distance estimate.
    /// </summary>
    private float GetCost(VertexData v1, VertexData v2) {
        return Vector3.Distance(v1.initialPosition, v2.initialPosition);
    }

    /// <summary>
    /// Returns null for equal ends, when there is no target data, or when A* finds no path.
    /// Otherwise the path is returned without its two ends, so A, x, y, B becomes [x, y], and
    /// adjacent vertices give an empty list.
    /// </summary>
    private List<VertexData> GetIntermediateVertices(VertexData start, VertexData end) {
        if (start == end) {
            return null;
        }
        MeshData pathMeshData = target != null ? target.Data : null;
        VertexData[] vertexSet = pathMeshData != null ? pathMeshData.vertexSet : null;
        int[] triangles = pathMeshData != null ? pathMeshData.Triangles : null;
        VertexDataSet neighbours = new VertexDataSet();
        // One neighbour set is cleared and refilled on every call, so each result is overwritten
        // by the next query.
        System.Func<VertexData, IEnumerable<VertexData>> getNeighbours = v => {
            neighbours.Clear();
            MeshTools.AddVertexNeighboursTo(neighbours, v, vertexSet, triangles);
            return neighbours;
        };
        List<VertexData> nodes;
        float cost;
        if (pathMeshData != null && AStar.TryGetPath(start, end, getNeighbours, GetCost, GetCost, out nodes, out cost)) {
            nodes.RemoveAt(nodes.Count - 1);
            nodes.RemoveAt(0);
            return nodes;
        }
        return null;
    }

    private void UpdateAllIntermediateVertices() {
        int count = points.Count;
        // Segments are recomputed from the last pair down to the first. In an open path, the last
        // point's segment is not touched here.
        if (count >= 2) {
            for (int i = count - 2; i >= 0; i--) {
                points[i].pathToNext = GetIntermediateVertices(points[i].vertex, points[i + 1].vertex);
            }
            if (loop) {
                points[count - 1].pathToNext = GetIntermediateVertices(points[count - 1].vertex, points[0].vertex);
            }
        } else if (count > 0) {
            points[0].pathToNext = null;
        }
    }

    #endregion

    #region Undo management

    /// <summary>
    /// Snapshots only the key vertices. Paths are left out because RestoreState recomputes them.
    /// </summary>
    public object GetCurrentState(bool isFinalizingGroup) {
        int count = points.Count;
        Point[] vertexPath = new Point[count];
        for(int i = count - 1; i >= 0; i--) {
            vertexPath[i] = new Point(points[i].vertex, null);
        }
        return vertexPath;
    }

    public void RestoreState(object currentState, object newState, bool isUndo) {
        points.Clear();
        // Copies, so later edits of the points do not change the saved state.
        points.AddRange(System.Array.ConvertAll((Point[])newState, p => p.Clone()));
        UpdateAllIntermediateVertices();
        onChange.Invoke();
    }

    #endregion

    #region Serialization

    /// <summary>
    /// Rebuilds the key points from their ids. Without target data or ids, the list stays empty.
    /// </summary>
    public void OnAfterDeserialize() {
        points.Clear();
        MeshData data = target != null ? target.Data : null;
        if (data == null || vertexIndices == null || vertexIndices.Length == 0) {
            return;
        }
        VertexData[] allVertices = data.vertexSet;
        int total = allVertices.Length;
        int count = vertexIndices.Length;
        for (int i = 0; i < count; i++) {
            int vertexIndex = vertexIndices[i];
            if (vertexIndex >= 0 && vertexIndex < total) {
                points.Add(new Point(allVertices[vertexIndices[i]], null));
            }
        }
        count = points.Count;

        for(int i = count - 2; i >= 0; i--) {
            points[i].pathToNext = GetIntermediateVertices(points[i].vertex, points[i + 1].vertex);
        }
        // With one key point the closing segment has equal ends and becomes null.
        if (loop && count > 0) {
            points[count - 1].pathToNext = GetIntermediateVertices(points[count - 1].vertex, points[0].vertex);
        }
    }

    public void OnBeforeSerialize() {
        int count = points.Count;
        vertexIndices = new int[count];
        for (int i = 0; i < count; i++) {
            // OnAfterDeserialize reads each id back as an index into the target's vertex set.
            vertexIndices[i] = points[i].vertex.id;
        }
    }

    #endregion

    private class Point {
        public VertexData vertex;
        public List<VertexData> pathToNext;

        public Point(VertexData vertex, List<VertexData> pathToNext) {
            this.vertex = vertex;
            this.pathToNext = pathToNext;
        }

        public Point Clone() {
            return new Point(vertex, pathToNext != null ? new List<VertexData>(pathToNext) : null);
        }
    }
}
