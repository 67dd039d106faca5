/*
 * Collection serializer for HashSet; the Default variant uses Serializer<T>.Default for
 * ISerializable types with a parameterless constructor.
 */
using System.Collections.Generic;

public class HashSetSerializer<T> : CollectionSerializer<T,HashSet<T>>
{
	public HashSetSerializer(ISerializer<T> itemSerializer) : base(itemSerializer, Instantiation.NewHashSet<T>){}
}

public class DefaultHashSetSerializer<T> : HashSetSerializer<T> where T : ISerializable, new ()
{
	public DefaultHashSetSerializer() : base(Serializer<T>.Default){}
}
