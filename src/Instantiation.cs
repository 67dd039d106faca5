/*
 * Generic factory helpers that create an instance, array, list, set or dictionary of a given type.
 */
using System.Collections.Generic;

public static class Instantiation {

	public static T NewInstance<T>() where T : new(){
		return new T();
	}

	/// <summary>
	/// length sets the array size; NewList and NewDictionary pass their argument on as initial
	/// capacity.
	/// </summary>
	public static T[] NewArray<T>(int length){
		return new T[length];
	}

	public static List<T> NewList<T>(int capacity){
		return new List<T>(capacity);
	}

	public static HashSet<T> NewHashSet<T>(int capacity){
		return new HashSet<T>();
	}

	public static Dictionary<K, V> NewDictionary<K, V>(int capacity){
		return new Dictionary<K, V>(capacity);
	}
}
