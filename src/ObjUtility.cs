using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// Various utilities for exporting Wavefront OBJ files.
/// </summary>
public static class ObjUtility
{
    /// <summary>
    /// Writes one "v" line per vertex, a blank line, then one "f" line per triangle;
    /// triangles.Length must be a multiple of three.
    /// </summary>
    public static void ExportMesh(IMesh mesh, BinaryWriter output)
    {
        // Take mesh
        Vector3[] vertices = mesh.Vertices;
        int[] triangles = mesh.Triangles;

        // Take vertex and face count
        int vertexCount = vertices.Length;
        int triangleCount = triangles.Length;

        // Prepare buffers
        Encoding ascii = Encoding.ASCII;
        // One vertex or face line must fit in these 1024 bytes.
        byte[] buffer = new byte[1024];

        // Vertex line prefix ("v ") and newline
        byte[] vertexPrefixBuffer = ascii.GetBytes("v ");
        byte[] newlineBuffer = ascii.GetBytes("\n");

        // Write vertices
        for (int i = 0; i < vertexCount; ++i) {
            output.Write(vertexPrefixBuffer);
            Write(vertices[i], output, buffer, ascii);
            output.Write(newlineBuffer);
        }

        output.Write(newlineBuffer);

        // Write faces
        for (int i = 0; i < triangleCount; i += 3) {
            // OBJ indices start at 1, so index 0 becomes 1. Corners go out in reverse order
            // because z is negated on output, which mirrors the mesh and would otherwise flip each
            // face's winding.
            int t2 = triangles[i + 2] + 1;
            int t1 = triangles[i + 1] + 1;
            int t0 = triangles[i] + 1;

            string line = "f " + t2 + ' ' + t1 + ' ' + t0;
            int charCount = ascii.GetBytes(line, 0, line.Length, buffer, 0);
            output.Write(buffer, 0, charCount);
            output.Write(newlineBuffer);
        }
    }

    private static void Write(Vector3 v, BinaryWriter writer, byte[] buffer, Encoding encoding)
    {
        // Fill buffer
        int charCount = WriteVertexBuffer(v, buffer, encoding);

        // Write bytes to file
        writer.Write(buffer, 0, charCount);
    }

    private static int WriteVertexBuffer(Vector3 v, byte[] buffer, Encoding encoding)
    {
        // Take dimensions (with a '.' decimal point whatever the culture, as OBJ requires)
        string x = v.x.ToString(CultureInfo.InvariantCulture);
        string y = v.y.ToString(CultureInfo.InvariantCulture);
        string z = (-v.z).ToString(CultureInfo.InvariantCulture);

        // Write them
        int charCount = encoding.GetBytes(x, 0, x.Length, buffer, 0);
        charCount += encoding.GetBytes(" ", 0, 1, buffer, charCount);
        charCount += encoding.GetBytes(y, 0, y.Length, buffer, charCount);
        charCount += encoding.GetBytes(" ", 0, 1, buffer, charCount);
        charCount += encoding.GetBytes(z, 0, z.Length, buffer, charCount);

        return charCount;
    }
}
