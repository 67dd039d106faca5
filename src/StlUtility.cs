using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Various utilities for loading and exporting STL files.
/// </summary>
public static class StlUtility
{
    /// <summary>
    /// Reads binary STL; with mergeVertices, corners at identical positions share one vertex and a
    /// smoothed normal, otherwise each corner gets its own vertex and the face normal.
    /// </summary>
    public static Mesh ImportMesh(string name, BinaryReader input, bool mergeVertices, bool markDynamic)
    {
        // Create mesh
        Mesh mesh = new Mesh();
        mesh.name = name;

        // Mark it dynamic for optimizations
        if (markDynamic) {
            mesh.MarkDynamic();
        }

        // Feed mesh with these buffers
        Vector3[] vertices;
        Vector3[] normals;
        int[] triangles;
        Read(input, mergeVertices, out vertices, out normals, out triangles);

        mesh.vertices = vertices;
        mesh.normals = normals;
        mesh.triangles = triangles;
        mesh.RecalculateBounds();

        return mesh;
    }

    public static MeshBuffers ImportMeshBuffers(string name, BinaryReader input, bool mergeVertices)
    {
        // Feed mesh with these buffers
        Vector3[] vertices;
        Vector3[] normals;
        int[] triangles;
        Read(input, mergeVertices, out vertices, out normals, out triangles);

        MeshBuffers buffers = new MeshBuffers(name, vertices, triangles, normals, null, null, null, null, null);
        buffers.RecalculateBounds();
        return buffers;
    }

    /// <summary>
    /// Binary layout: an 80-byte header, which is skipped, a uint32 triangle count, then 50 bytes
    /// per triangle.
    /// </summary>
    private static void Read(BinaryReader input, bool mergeVertices, out Vector3[] vertices, out Vector3[] normals, out int[] triangles)
    {
        // Read header
        byte[] header = new byte[80];
        input.Read(header, 0, 80);

        // Read triangle count
        int triangleCount = (int)input.ReadUInt32();

        // Read vertex buffer
        ReadTriangles(input, triangleCount, mergeVertices, out vertices, out normals, out triangles);
    }

    private static void ReadTriangles(BinaryReader input, int triangleCount, bool mergeVertices, out Vector3[] vertices, out Vector3[] normals, out int[] triangles)
    {
        if (mergeVertices) {
            ReadTrianglesMergeVertices(input, triangleCount, out vertices, out normals, out triangles);
        } else {
            ReadTrianglesDontMergeVertices(input, triangleCount, out vertices, out normals, out triangles);
        }
    }

    // Proper implementation, but slow
    private static void ReadTrianglesDontMergeVertices(BinaryReader input, int triangleCount, out Vector3[] vertices, out Vector3[] normals, out int[] triangles)
    {
        // Three unshared vertices per triangle: 1,000 triangles give 3,000 vertices and 3,000
        // indices.
        int vertexCount = triangleCount * 3;
        vertices = new Vector3[vertexCount];
        normals = new Vector3[vertexCount];
        triangles = new int[vertexCount];

        int vertIndex = 0;
        while (vertIndex < vertexCount) {
            Vector3 normal = ReadVector3(input);
            Vector3 v0 = ReadVector3(input);
            Vector3 v1 = ReadVector3(input);
            Vector3 v2 = ReadVector3(input);

            // The stored normal is discarded and recomputed from the corners, so files with zero
            // or inconsistent normals still load. Corners are stored as v2, v1, v0, as in the
            // merging reader, because negating z reversed their winding.
            normal = Vector3.Cross(v1 - v2, v0 - v2).normalized;
            triangles[vertIndex] = AddVertex(vertIndex, v2, normal, vertices, normals);
            ++vertIndex;
            triangles[vertIndex] = AddVertex(vertIndex, v1, normal, vertices, normals);
            ++vertIndex;
            triangles[vertIndex] = AddVertex(vertIndex, v0, normal, vertices, normals);
            ++vertIndex;

            // Skips the 2-byte attribute count that ends each 50-byte record (normal 12, three
            // corners 36).
            input.ReadInt16();
        }
    }

    private static int AddVertex(int i, Vector3 v, Vector3 normal, Vector3[] vertices, Vector3[] normals)
    {
        vertices[i] = v;
        normals[i] = normal;
        return i;
    }

    // Optimized one
    private static void ReadTrianglesMergeVertices(BinaryReader input, int triangleCount, out Vector3[] vertices, out Vector3[] normals, out int[] triangles)
    {
        var _verticesList = new List<Vector3>(triangleCount);
        var _normalsList = new List<Vector3>(triangleCount);
        // Keys match only on exact equality, so positions differing by any rounding stay separate
        // vertices.
        var _indexMap = new Dictionary<Vector3, int>(triangleCount); // Vertex positions indexed by their value
        int vertexCount = triangleCount * 3;
        triangles = new int[vertexCount];

        int vertIndex = 0;
        while (vertIndex < vertexCount) {
            Vector3 normal = ReadVector3(input);
            Vector3 v0 = ReadVector3(input);
            Vector3 v1 = ReadVector3(input);
            Vector3 v2 = ReadVector3(input);

            // Corners are stored as v2, v1, v0 and the normal is computed to match that order.
            normal = Vector3.Cross(v1 - v2, v0 - v2).normalized;
            triangles[vertIndex] = AddVertex(vertIndex, v2, normal, _verticesList, _normalsList, _indexMap);
            ++vertIndex;
            triangles[vertIndex] = AddVertex(vertIndex, v1, normal, _verticesList, _normalsList, _indexMap);
            ++vertIndex;
            triangles[vertIndex] = AddVertex(vertIndex, v0, normal, _verticesList, _normalsList, _indexMap);
            ++vertIndex;

            input.ReadInt16();
        }

        // Normalize normals
        vertIndex = _normalsList.Count - 1;
        while (vertIndex >= 0) {
            _normalsList[vertIndex] = _normalsList[vertIndex].normalized;
            --vertIndex;
        }

        Logging.Log(Logging.Default, "[StlUtility.LoadMesh()] Loaded mesh with " + _verticesList.Count + " vertices and " + (triangles.Length / 3) + " triangles", null);

        // Finalize
        vertices = _verticesList.ToArray();
        normals = _normalsList.ToArray();
    }

    private static int AddVertex(int i, Vector3 v, Vector3 normal, List<Vector3> vertices, List<Vector3> normals, Dictionary<Vector3, int> indexMap)
    {
        int vIndex;

        // Found existing vertex
        if (indexMap.TryGetValue(v, out vIndex)) {
            // Left unnormalized until all triangles are read.
            normals[vIndex] += normal;
        } else {
            // New vertex, insert it
            vIndex = vertices.Count;
            vertices.Add(v);
            normals.Add(normal);
            indexMap.Add(v, vIndex);
        }

        return vIndex;
    }

    /// <summary>
    /// Evaluates STL file size in bytes from its triangle count.
    /// </summary>
    /// <returns>the file size in bytes.</returns>
    /// <param name="faceCount">Triangle count.</param>
    public static int EvaluateFileSize(int faceCount)
    {
        // Example: 2 triangles give 80 + 4 + 100 = 184 bytes.
        return 80 // Header
            + 4 // Face count
            + 50 * faceCount // Face data
        ;
    }

    public static void ExportMesh(IMesh mesh, BinaryWriter output)
    {
        // Take mesh
        Vector3[] vertices = mesh.Vertices;
        int[] faces = mesh.Triangles;
        int faceCount = faces.Length / 3;

        // Write header
        byte[] header = new byte[80];
        // The header text does not start with "solid", which readers use to tell ASCII STL from
        // binary.
        header[0] = (byte)'b';
        header[1] = (byte)'i';
        header[2] = (byte)'n';
        header[3] = (byte)'a';
        header[4] = (byte)'r';
        header[5] = (byte)'y';
        header[6] = (byte)'_';
        header[7] = (byte)'s';
        header[8] = (byte)'t';
        header[9] = (byte)'l';
        for (int i = 10; i < 80; ++i) {
            header[i] = 0;
        }
        output.Write(header, 0, 80);

        // Write face count
        output.Write((uint)faceCount);

        // Write faces
        for (int i = 0; i < faceCount; ++i) {
            // Take vertices
            int index = 3 * i;
            // Corners are written as v2, v1, v0 because Write negates z; mirroring one axis
            // reverses winding, and reversing the order restores it.
            Vector3 v2 = vertices[faces[index + 2]];
            Vector3 v1 = vertices[faces[index + 1]];
            Vector3 v0 = vertices[faces[index]];

            Vector3 n = Vector3.Cross(v0 - v2, v1 - v2).normalized;

            // Write normal
            Write(n, output);

            // Write vertices (with -Z to match the opposite left/right handness )
            Write(v2, output);
            Write(v1, output);
            Write(v0, output);

            // Write face attribute count (must be 0 according to specification)
            output.Write((ushort)0);
        }
    }

    /// <summary>
    /// z is negated on read and on write, so an import followed by an export keeps the original
    /// coordinates.
    /// </summary>
    private static Vector3 ReadVector3(BinaryReader reader)
    {
        return new Vector3(reader.ReadSingle(), reader.ReadSingle(), -reader.ReadSingle());
    }

    private static void Write(Vector3 v, BinaryWriter writer)
    {
        // Write normal (with -Z to match the opposite left/right handness)
        writer.Write(v.x);
        writer.Write(v.y);
        writer.Write(-v.z);
    }
}
