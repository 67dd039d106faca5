using System;
using System.IO;
using System.Collections.Generic;

/// <summary>
/// Serializes a collection as an Int32 item count followed by each item, in enumeration order.
/// Reading makes the collection with the factory, given the count, and adds the items to it.
/// </summary>
public class CollectionSerializer<T,C> : ISerializer<C> where C : ICollection<T>
{
	public ISerializer<T> itemSerializer;
	public Func<int,C> factory;

	public CollectionSerializer(ISerializer<T> itemSerializer, Func<int,C> factory)
	{
		this.itemSerializer = itemSerializer;
		this.factory = factory;
	}

	public void Read(BinaryReader input, out C result)
	{
		int count = input.ReadInt32();
		C collection = factory(count);

		for (int i = count; i > 0; i--)
		{
			collection.Add (SerializationUtility.Read<T> (input, itemSerializer));
		}

		result = collection;
	}

	public void Write(C collection, BinaryWriter output)
	{
		// The count is written first so Read knows how many items follow.
		output.Write (collection.Count);

		foreach (T item in collection)
		{
			SerializationUtility.Write (output, item, itemSerializer);
		}
	}
}
