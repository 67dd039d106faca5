/*
 * Serializes T by delegating to a separately supplied reader and writer; with no reader Read
 * yields default(T), and with no writer Write outputs nothing.
 */
using System.IO;

public class SimpleSerializer<T>  : ISerializer<T>, IExternalReader<T>, IExternalWriter<T>
{
	public IExternalReader<T> reader;
	public IExternalWriter<T> writer;
	
	public SimpleSerializer (IExternalReader<T> reader, IExternalWriter<T> writer){
		this.reader = reader;
		this.writer = writer;
	}

	public void Read(BinaryReader input, out T result)
	{
		if(reader != null){
			reader.Read(input, out result);
		} else {
			result = default(T);
		}
	}
	
	public void Write(T obj, BinaryWriter output)
	{
		if(writer != null){
			writer.Write(obj, output);
		}
	}
}
