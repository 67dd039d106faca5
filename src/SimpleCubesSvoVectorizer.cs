using System.Collections.Generic;
using UnityEngine;

// Quick and dirty conversion of an SVO into a mesh, by representing every leaf node with a
// unit cube, rendered with 4 vertices and 2 triangles.
// We first add the 'horizontal' faces (on altitude axis), where a face has to be drawn below or
// above a leaf node
// Then we do the same on the other two axes, on ground. 
public class SimpleCubesSvoVectorizer : SvoVectorizer {
    // Regenerate the whole cache
    protected override void GenerateBuffersForWholeSvo() {
        if (normals == null) normals = new BetterList<Vector3>();
        vec3i start = new vec3i(0, 0, 0);
        vec3i end = Svo.Resolution;
        AddFacesOnAxis(0, 1, 2, start, end);
        AddFacesOnAxis(1, 2, 0, start, end);
        AddFacesOnAxis(2, 0, 1, start, end);
    }

    // Regenerate the mesh for the given chunk
    protected override void GenerateBuffersForChunk(vec3i chunkPos) {
        if (normals == null) normals = new BetterList<Vector3>();
        // Compute the bounds of the chunk
        int size = 1 << Svo.MaxDepth;
        // Chunk coordinates scale by the chunk edge length, e.g. MaxDepth 3 gives size 8, so chunk
        // (1,0,2) spans (8,0,16) to (16,8,24).
        vec3i start = new vec3i(chunkPos.x * size, chunkPos.y * size, chunkPos.z * size);
        vec3i end = new vec3i(start.x + size, start.y + size, start.z + size);
        // Add all faces, on each axis
        AddFacesOnAxis(0, 1, 2, start, end);
        AddFacesOnAxis(1, 2, 0, start, end);
        AddFacesOnAxis(2, 0, 1, start, end);
    }

    // Scans the given plane, in search of horizontal 'edges'
    // Starting from origin corner, explore 'the whole plane', one 'line' at a time.
    // For each line, scan its cells, in search of a change of height (either a switch between
    // empty and solid or vice-versa)
    // axis indicates the main axis, and the two plane axis are axis1 and axis2
    private void AddFacesOnAxis(
        int axis, int axis1, int axis2, vec3i start, vec3i end) {
        // Vector along main axis: (0, 1, 0) if horizontal, (1, 0, 0) if altitude, (0, 0, 1) if ground
        Vector3 dir = Vector3.zero;
        dir[axis] = 1;
        // Vector along plane axis:
        // on x axis: (0, 1, 0) & (0, 0, 1)
        // on y axis: (0, 0, 1) & (1, 0, 0)
        // on z axis: (1, 0, 0) & (0, 1, 0)
        Vector3 dir1 = Vector3.zero;
        Vector3 dir2 = Vector3.zero;
        dir1[axis1] = 1;
        dir2[axis2] = 1;

        // For each 'line'
        int startAxis = start[axis];

        int start1 = start[axis1];
        int start2 = start[axis2];
        int end1 = end[axis1];
        int end2 = end[axis2];
        // Vertex positions start at the start corner, so chunk meshes sit where their chunk is.
        Vector3 lineOrigin = new Vector3(start.x, start.y, start.z);
        for (int i1 = start1; i1 < end1; i1++) {
            Vector3 vec = lineOrigin;
            for (int i2 = start2; i2 < end2; i2++) {
                AddFacesInLine(GetLineEnumerator(axis, axis1, axis2, i1, i2, startAxis, end[axis]), vec, dir, dir1, dir2);
                vec[axis2] += 1;
            }
            lineOrigin[axis1] += 1;
        }
    }

    /// <summary>
    /// The same index instance is yielded every step, so callers must read it before the next
    /// MoveNext.
    /// </summary>
    IEnumerator<vec3<int>> GetLineEnumerator(int axis, int axis1, int axis2, int i1, int i2, int start, int end) {
        vec3<int> index = new vec3<int>(0, 0, 0);
        index[axis1] = i1;
        index[axis2] = i2;
        index[axis] = start;
        while (index[axis] < end) {
            yield return index;
            index[axis]++;
        }
    }

    // Create faces for the given line
    private void AddFacesInLine(
        IEnumerator<vec3<int>> positions, Vector3 origin, Vector3 step, Vector3 dir1, Vector3 dir2) {
        if (positions.MoveNext() == false) return;
        SparseVoxelOctree svo = Svo;
        vec3<int> v1 = positions.Current;
        // The first cell of a line has no predecessor, so it is treated as if preceded by empty
        // space: a solid first cell gets a face on its lower side.
        bool prevValue = svo.Get(v1.x, v1.y, v1.z);
        Vector3 position = origin;
        // With the axis triples (0,1,2), (1,2,0), (2,0,1), dir1 x dir2 always equals the main
        // axis, e.g. x cross y gives z.
        Vector3 normalUp = Vector3.Cross(dir1, dir2); normalUp.Normalize();
        Vector3 normalDown = -normalUp;
        // Swapping dir1 and dir2 reverses the winding order so the triangle faces the same way as
        // normalDown.
        if (prevValue) AddFace(position, dir2, dir1, normalDown);
        position += step;
        while (positions.MoveNext()) {
            v1 = positions.Current;
            bool value = svo.Get(v1.x, v1.y, v1.z);
            if (value != prevValue) {
                // Empty to solid puts a face facing down, solid to empty a face facing up, both at
                // the shared boundary; equal neighbours emit nothing, so two faces never overlap.
                if (value) AddFace(position, dir2, dir1, normalDown);
                else AddFace(position, dir1, dir2, normalUp);
            }
            prevValue = value;
            position += step;
        }
        // Symmetric to the start: a solid last cell borders the chunk or volume edge and gets a
        // face on its upper side at position, one step past it.
        if (prevValue) AddFace(position, dir1, dir2, normalUp);
    }

    // Add a face delimited by 4 vertices starting at v0
    private void AddFace(
        Vector3 v0, Vector3 dir1, Vector3 dir2, Vector3 normal) {
        // Compute indices
        int i0 = vertices.size;
        int i1 = i0 + 1;
        int i2 = i0 + 2;
        int i3 = i0 + 3;
        // Compute vertex positions
        Vector3 v1 = v0 + dir1;
        // Populate vertices and normals
        vertices.Add(v0); normals.Add(normal);
        vertices.Add(v1); normals.Add(normal);
        vertices.Add(v1 + dir2); normals.Add(normal);
        vertices.Add(v0 + dir2); normals.Add(normal);
        // Populate triangles
        triangles.Add(i0); triangles.Add(i1); triangles.Add(i2);
        // Two triangles share the diagonal i0 to i2 and keep the same winding as the first.
        triangles.Add(i0); triangles.Add(i2); triangles.Add(i3);
    }
}
