/*
 * BinaryReader and BinaryWriter extensions that read and write a List<T>, either through T's own
 * ISerializable support or through a supplied item reader or writer.
 */
using System.IO;
using System.Collections.Generic;

public static class ListSerializationUtility
{
	public static List<T> ReadList<T>(this BinaryReader input) where T : ISerializable, new()
	{
		return SerializationUtility.Read(input, new DefaultListSerializer<T>());
	}
	
	public static List<T> ReadList<T>(this BinaryReader input, IExternalReader<T> itemReader)
	{
		// The item serializer is built for one direction only: the reader is set and the writer is
		// null, and WriteList does the reverse.
		return SerializationUtility.Read(input, new ListSerializer<T> (new SimpleSerializer<T>(itemReader,null)));
	}

	public static void WriteList<T>(this BinaryWriter output, List<T> obj) where T : ISerializable
	{
		WriteList (output, obj, ExternalWriter<T>.Default);
	}
	
	public static void WriteList<T>(this BinaryWriter output, List<T> obj, IExternalWriter<T> itemWriter)
	{
		SerializationUtility.Write (output, obj, new ListSerializer<T> (new SimpleSerializer<T> (null, itemWriter)));
	}
}
