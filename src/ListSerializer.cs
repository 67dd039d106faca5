/*
 * Collection serializer for List; the Default variant uses Serializer<T>.Default for ISerializable
 * types.
 */
using System.Collections.Generic;

public class ListSerializer<T> : CollectionSerializer<T,List<T>>
{
	public ListSerializer(ISerializer<T> itemSerializer) : base(itemSerializer, Instantiation.NewList<T>) {}
}

public class DefaultListSerializer<T> : ListSerializer<T> where T : ISerializable, new ()
{
	public DefaultListSerializer() : base(Serializer<T>.Default){}
}
