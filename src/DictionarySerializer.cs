/*
 * Serializes a Dictionary as an Int32 count followed by key then value for each pair, each written
 * by its own item serializer.
 */
using System;
using System.IO;
using System.Collections.Generic;

public class DictionarySerializer<K,V> : ISerializer<Dictionary<K,V>>
{
	public ISerializer<K> keySerializer;
	public ISerializer<V> valueSerializer;

	public DictionarySerializer(ISerializer<K> keySerializer, ISerializer<V> valueSerializer)
	{
		this.keySerializer = keySerializer;
		this.valueSerializer = valueSerializer;
	}

	public void Read(BinaryReader input, out Dictionary<K,V> result)
	{
		int count = input.ReadInt32();
		// A negative count makes this constructor throw.
		Dictionary<K,V> map = new Dictionary<K, V>(count);
		
		for (int i = count; i > 0; i--)
		{
			// Add throws on a key that is already present, so a stream with duplicate keys fails
			// to read.
			map.Add (SerializationUtility.Read<K> (input, keySerializer), SerializationUtility.Read<V> (input, valueSerializer));
		}
		
		result = map;
	}

	public void Write(Dictionary<K,V> map, BinaryWriter output)
	{
		output.Write (map.Count);
		
		foreach (KeyValuePair<K,V> kv in map)
		{
			SerializationUtility.Write (output, kv.Key, keySerializer);
			SerializationUtility.Write (output, kv.Value, valueSerializer);
		}
	}
}
