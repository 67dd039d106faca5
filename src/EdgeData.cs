/*
 * Builds edge adjacency for a triangle index buffer. EdgeMap walks the buffer three indices at a
 * time and registers the edges v0→v1, v1→v2 and v2→v0 of each face at the buffer position of their
 * first corner. EdgeId compares vertex pairs without regard to direction, so a later face sharing
 * the same edge finds the earlier EdgeData and stores its own position in index2. EdgeData's
 * static helpers turn such a position into its face number and the other two corners.
 */
using System.Collections;
using System.Collections.Generic;

public struct EdgeId {
	public int v1Id;
	public int v2Id;

	public EdgeId(int _v1Id, int _v2Id) {
		v1Id = _v1Id;
		v2Id = _v2Id;
	}
	/// <summary>
	/// Sum of both ids, so (2,7) and (7,2) hash alike, as the direction-free Equals requires.
	/// </summary>
	public override int GetHashCode () {
		return v1Id + v2Id;
	}
	public override bool Equals (object other) {
		if (other is EdgeId) {
			EdgeId otherId = (EdgeId) other;
			return (v1Id == otherId.v1Id && v2Id == otherId.v2Id) ||
				   (v2Id == otherId.v1Id && v1Id == otherId.v2Id);
		}
		return false;
	}
}

// Stores information about a given edge in a mesh
public class EdgeData {
	public EdgeId id;
	public int index1;
	public int index2;

	public EdgeData(EdgeId _id, int _index1) {
		id = _id;
		index1 = _index1;
		// Negative marker meaning no second face yet; IsBorder tests index2 < 0.
		index2 = -3;
	}

	public override int GetHashCode () {
		return id.GetHashCode ();
	}

	public override bool Equals (object other) {
		if (other is EdgeData) {
			EdgeData otherData = other as EdgeData;
			return id.Equals (otherData.id);
		}
		return false;
	}

	public static int GetFaceIndex(int edgeIndex) { return edgeIndex / 3; }

    public static int GetFirstVertexIndex(int edgeIndex) {
        return edgeIndex;
    }
    public static int GetSecondVertexIndex(int edgeIndex) {
        // Next corner of the same face, wrapping: corner 4 gives 5, corner 5 gives 3.
        return (edgeIndex % 3) == 2 ? (edgeIndex-2) : (edgeIndex+1);
    }
    public static int GetThirdVertexIndex(int edgeIndex) {
        // Previous corner of the same face: corner 3 gives 5, corner 4 gives 3.
        return (edgeIndex % 3) == 0 ? (edgeIndex+2) : (edgeIndex-1);
    }

    public bool IsBorder { get { return index2 < 0; } }

    public int FirstVertexIndex1 { get { return index1; } }
    public int FirstVertexIndex2 { get { return index2; } }

    public int SecondVertexIndex1 { get { return GetSecondVertexIndex (index1); } }
    /// <summary>
    /// Meaningful only for a non-border edge; with index2 at -3, GetSecondVertexIndex gives -2 and
    /// FaceIndex2 gives -1.
    /// </summary>
    public int SecondVertexIndex2 { get { return GetSecondVertexIndex (index2); } }

    public int ThirdVertexIndex1 { get { return GetThirdVertexIndex (index1); } }
    public int ThirdVertexIndex2 { get { return GetThirdVertexIndex (index2); } }

    public int FaceIndex1 { get { return GetFaceIndex (index1); } }
    public int FaceIndex2 { get { return GetFaceIndex (index2); } }
}

public class EdgeMap {
    public EdgeData[] array;
    public Dictionary<EdgeId,EdgeData> map;

    public EdgeMap(int[] triangles) : this(new ArrayReader<int>(triangles)) {}
    public EdgeMap(IList<int> triangles) {
        int nbTrianglesIndices = triangles.Count;
        array = new EdgeData[nbTrianglesIndices];
        map = new Dictionary<EdgeId,EdgeData>(nbTrianglesIndices);

        for (int i=0;i<nbTrianglesIndices;i+=3) {
            int i2 = i+1, i3 = i+2;
            int v0Index = triangles[i], v1Index = triangles[i2], v2Index = triangles[i3];
            RegisterEdge(v0Index,v1Index,i);
            RegisterEdge(v1Index,v2Index,i2);
            RegisterEdge(v2Index,v0Index,i3);
        }
    }
    private void RegisterEdge(int v1,int v2,int index) {
        var id = new EdgeId(v1,v2);
        EdgeData edgeData;
        // Edge already exists
        if (map.TryGetValue(id,out edgeData)) {
            // Edge seen before from another face; a further face sharing it overwrites this
            // index2.
            edgeData.index2 = index;
        // Edge is new
        } else {
            edgeData = new EdgeData(id,index);
            map[id] = edgeData;
        }
        array[index] = edgeData;
    }

    public EdgeData this[int index] { get { return array[index]; } }
    public EdgeData this[EdgeId id] { get { return map[id]; } }
    public bool TryGetValue(EdgeId id, out EdgeData value) {
        return map.TryGetValue(id,out value);
    }
}
