/*
 * Contract for writing a value of type T to a binary stream.
 */
using System.IO;
using UnityEngine;

public interface IExternalWriter<T> {

	void Write(T obj, BinaryWriter output);

}
