using System.IO;

/// <summary>
/// Writes an ISerializable through its own WriteTo; it needs no parameterless constructor, as
/// nothing is read.
/// </summary>
public class ExternalWriter<T> : IExternalWriter<T> where T : ISerializable
{
	public static readonly IExternalWriter<T> Default = new ExternalWriter<T>();

	public void Write(T obj, BinaryWriter output)
	{
		SerializationUtility.Write(output, obj);
	}
}
