/*
 * Extension methods on BinaryWriter and BinaryReader that store Unity vectors and quaternions as
 * consecutive 32-bit floats in x, y, z (then w) order. Each Read must mirror its Write in order
 * and count, so a Vector2 takes 8 bytes, a Vector3 12 and a Quaternion 16.
 */
using System.IO;
using UnityEngine;

/// <summary>
/// Various utilities for I/O.
/// </summary>
public static class IOUtility
{
    public static void Write(this BinaryWriter writer, Vector2 v)
    {
        writer.Write(v.x);
        writer.Write(v.y);
    }

    public static Vector2 ReadVector2(this BinaryReader reader)
    {
        // C# evaluates arguments left to right, so the first float read becomes x, matching Write.
        return new Vector2(reader.ReadSingle(), reader.ReadSingle());
    }

    public static void Write(this BinaryWriter writer, Vector3 v)
    {
        writer.Write(v.x);
        writer.Write(v.y);
        writer.Write(v.z);
    }

    public static Vector3 ReadVector3(this BinaryReader reader)
    {
        return new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
    }

    public static void Write(this BinaryWriter writer, Quaternion q)
    {
        writer.Write(q.x);
        writer.Write(q.y);
        writer.Write(q.z);
        writer.Write(q.w);
    }

    public static Quaternion ReadQuaternion(this BinaryReader reader)
    {
        return new Quaternion(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
    }
}
