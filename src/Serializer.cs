using System.IO;

/// <summary>
/// The default serializer of an ISerializable type: a new instance reads itself, and an instance
/// writes itself.
/// </summary>
public class Serializer<T> : ISerializer<T> where T : ISerializable, new()
{
	public static readonly ISerializer<T> Default = new Serializer<T>();

	public void Read(BinaryReader input, out T result)
	{
		result = SerializationUtility.Read<T>(input);
	}

	public void Write(T obj, BinaryWriter output)
	{
		SerializationUtility.Write(output, obj);
	}
}
