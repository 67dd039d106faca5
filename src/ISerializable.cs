/*
 * Binary round trip; ReadFrom has to read fields in the same order WriteTo writes them.
 */
using System.IO;

public interface ISerializable
{
	void ReadFrom(BinaryReader input);
	void WriteTo(BinaryWriter output);
}
