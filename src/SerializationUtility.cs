/*
 * Reads and writes values either through a given serializer or, for ISerializable types, through
 * the value's own ReadFrom and WriteTo.
 */
using System.IO;

public static class SerializationUtility
{
	public static T Read<T>(BinaryReader input, ISerializer<T> serializer)
	{
		T result;
		// The serializer fills an out value; this overload hands it back as its return value.
		serializer.Read(input, out result);
		return result;
	}

	public static void Write<T>(BinaryWriter output, T obj, ISerializer<T> serializer)
	{
		serializer.Write(obj, output);
	}

	/// <summary>
	/// Reads a new T through its own ReadFrom.
	/// </summary>
	public static T Read<T>(BinaryReader input) where T : ISerializable, new()
	{
		T result = new T();
		result.ReadFrom(input);
		return result;
	}

	public static void Write<T>(BinaryWriter output, T obj) where T : ISerializable
	{
		obj.WriteTo(output);
	}
}
